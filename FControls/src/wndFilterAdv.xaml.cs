/*
 * Builds a filter panel whose front face holds "default" input controls generated from an array of
 * DynamicFilterFields. Its expander hosts an AdvanceFilterGrid that holds the actual filter rows.
 * Editing a default control writes its value back into that array and adds or updates a matching
 * row in the grid, tracked by field name in the grid's m_arrLstControls list. With flip style on,
 * the expander moves to the back grid and two storyboards switch between the faces. Saved searches
 * are listed, loaded and saved through an OptionServiceClient reached via the "CommonServer"
 * application property. The data source must be set before the control loads or before
 * ReportFilter runs, because control generation reads it.
 */
#region Using
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Focus.Common.DataStructs;
using Focus.Common;
using System.Windows.Media.Animation;
using System.Text.RegularExpressions;
using System.ServiceModel;
#endregion Using

namespace FControls
{
    /// <summary>
    /// Interaction logic for wndFilterAdv.xaml
    /// </summary>
    public partial class wndFilterAdv : UserControl
    {
        #region Public Events, Properties and Constructors  |

        /// <summary>
        /// Field descriptors that drive everything here: they pick which default controls appear,
        /// receive the values typed into those controls, and are serialized by GetFilterBody when a
        /// search is saved.
        /// </summary>
        FilterClass.DynamicFilterFields[] m_arrGetDataSource;

        /// <summary>
        /// When true, the Loaded handler fills the saved-search combo from the service; when false,
        /// it collapses the saved-search label, combo, save button and OK button.
        /// </summary>
        public bool SaveSearch
        {
            get
            {
                return m_bSaveSearch;
            }
            set
            {
                m_bSaveSearch = value;
            }
        }


        #region PublicProperty

        /// <summary>
        /// Setting this immediately re-parents the advanced-filter expander through
        /// SetFlipStyleVisibility, so it can be toggled after construction.
        /// </summary>
        public bool FlipStyle
        {
            get
            {
                return m_bFlip;
            }
            set
            {
                m_bFlip = value; SetFlipStyleVisibility();
            }
        }

        /// <summary>
        /// Validates the array before handing it to the advanced grid. Hashtable.Add throws on a
        /// repeated key, so a duplicate Id or FieldName ends processing with a message and leaves
        /// the array assigned but not passed on. A TextBox, ComboBox or OptionControl field missing
        /// its settings object clears the array to null before returning. Only a fully valid array
        /// reaches m_objAdvGrd and triggers a rebuild of the default controls.
        /// </summary>
        public FilterClass.DynamicFilterFields[] FilterDataSource
        {
            get
            {
                return m_arrGetDataSource;
            }
            set
            {
                m_arrGetDataSource = value;

                // Both tables exist only to detect duplicates. Ids map to names and names map to
                // Ids, so either kind of repeat surfaces on the first repeated entry.
                Hashtable hashId = new Hashtable();
                Hashtable hashName = new Hashtable();

                for (int i = 0; i < m_arrGetDataSource.Length; i++)
                {
                    try
                    {
                        hashId.Add(m_arrGetDataSource[i].Id, m_arrGetDataSource[i].FieldName);
                    }
                    catch (Exception ex)
                    {
                        General.TraceError(ex.Message);
                        FMessageBox.Show("Id's of datasource should be unique", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }

                    try
                    {
                        hashName.Add(m_arrGetDataSource[i].FieldName, m_arrGetDataSource[i].Id);
                    }
                    catch (Exception ex)
                    {
                        General.TraceError(ex.Message);
                        FMessageBox.Show("Field names of datasource should be unique", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }

                    if (m_arrGetDataSource[i].ControlType == FilterClass.FilterControlType.TextBox)
                    {
                        if (m_arrGetDataSource[i].TextboxSettings == null)
                        {
                            FMessageBox.Show("You did not provide text box type", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                            m_arrGetDataSource = null;
                            return;
                        }
                    }
                    else if (m_arrGetDataSource[i].ControlType == FilterClass.FilterControlType.ComboBox)
                    {
                        if (m_arrGetDataSource[i].ComboBoxSettings == null)
                        {
                            FMessageBox.Show("You did not provide settings for combo box", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                            m_arrGetDataSource = null;
                            return;
                        }
                    }
                    else if (m_arrGetDataSource[i].ControlType == FilterClass.FilterControlType.OptionControl)
                    {
                        if (m_arrGetDataSource[i].OptionControlSettings == null)
                        {
                            FMessageBox.Show("You did not provide settings for option control", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                            m_arrGetDataSource = null;
                            return;
                        }
                    }
                }

                // Runs only once every entry has passed the checks above. The expander content is
                // set here as well as in the Loaded handler, so a data source assigned after
                // loading still shows the grid.
                m_objAdvGrd.FilterDataSource = m_arrGetDataSource;

                m_expAdvanceFilter.Content = m_objAdvGrd;
                ReportFilter();
            }
        }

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

        public int CompanyId
        {
            get
            {
                return m_iCompId;
            }
            set
            {
                m_iCompId = value;
            }
        }

        /// <summary>
        /// The getter reads the grid's current rows. A null value clears the grid and its
        /// tracked-control list instead of being passed on.
        /// </summary>
        public AdvanceFilterQuery[] AdvanceFilterQuery
        {
            get
            {
                return m_objAdvGrd.AdvanceFilterQuery;
            }
            set
            {
                if (value == null)
                {
                    this.ClearAdvanceFilterGrid();
                    return;
                }

                m_objAdvGrd.AdvanceFilterQuery = value;

                // If the control is set to open on the advanced side, clearing m_bCheckFlip before
                // calling btnFlip_Click forces the flip to the advanced face rather than toggling.
                if (this.ShowAdvanceFilterOnLoading && this.FlipStyle && value != null && value.Length > 0 && btnFlip != null)
                {
                    m_bCheckFlip = false;
                    btnFlip_Click(this.btnFlip, new RoutedEventArgs());
                }
            }
        }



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
            get
            {
                return m_objAdvGrd.IsConditionMandatory;
            }

            set
            {

                m_objAdvGrd.IsConditionMandatory = value;
            }
        }

        public bool Result
        {
            get
            {
                return m_objAdvGrd.Result;
            }
        }

        /// <summary>
        /// Defaults to Collapsed. The setter also drives FlipStyle, so making the button visible
        /// turns flip style on and collapsing it turns flip style off.
        /// </summary>
        private Visibility m_ShowFlipStyleButton = Visibility.Collapsed;

        public Visibility ShowFlipStyleButton
        {
            get
            {
                return m_ShowFlipStyleButton;
            }

            set
            {
                m_ShowFlipStyleButton = value;
                btnFlip.Visibility = value;

                // Assigning FlipStyle re-parents the expander. SetFlipStyleVisibility then sets
                // btnFlip.Visibility again, so the final visibility comes from that method and not
                // from the line above.
                FlipStyle = m_ShowFlipStyleButton == Visibility.Visible ? true : false;
            }
        }

        /// <summary>
        /// The backing field is never initialized, and Visible is the zero value of Visibility, so
        /// the customise button starts visible. The stored value is only applied to btnCustomise in
        /// the Loaded handler.
        /// </summary>
        public Visibility ShowCustomizationButton
        {
            get
            {
                return m_ShowCustomizationButton;
            }

            set
            {
                m_ShowCustomizationButton = value;
            }
        }

        /// <summary>
        /// With flip style on, setting this picks the starting face. True with at least one
        /// advanced query forces the advanced face (m_bCheckFlip false). Any other combination
        /// forces the default face (m_bCheckFlip true). With flip style off, the value is only
        /// stored for the Loaded handler to read.
        /// </summary>
        public bool ShowAdvanceFilterOnLoading
        {
            get
            {
                return m_ShowAdvanceFilterOnLoading;
            }

            set
            {
                m_ShowAdvanceFilterOnLoading = value;

                if (this.FlipStyle)
                {
                    if (value && this.AdvanceFilterQuery != null && this.AdvanceFilterQuery.Length > 0 && btnFlip != null)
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

        /// <summary>
        /// Setting a positive id looks up that screen's field selection in the shared advanced
        /// search criteria and stores it in ExistingScreenFields, which ReportFilter then uses in
        /// place of the IsDefault flags. When no matching entry or tag is found, the previous
        /// ExistingScreenFields is kept. Zero or negative ids only store the value.
        /// </summary>
        public int ScreenId
        {
            get
            {
                return m_iScreenId;
            }
            set
            {
                m_iScreenId = value;

                if (m_iScreenId > 0)
                {


                    var advSearchCriteria = FilterCommon.GetAdvanceSearchCriteria();

                    if (advSearchCriteria != null && advSearchCriteria.Fields != null)
                    {
                        var screenFieldsAdv = advSearchCriteria.Fields.FirstOrDefault(p => p.ID == m_iScreenId);
                        if (screenFieldsAdv != null && screenFieldsAdv.Tag != null)
                        {
                            // The as cast yields null when Tag holds some other type, which makes
                            // ReportFilter fall back to the IsDefault flags.
                            ExistingScreenFields = screenFieldsAdv.Tag as List<IdNameTag>;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Inner grid holding the generated default controls. ClearFilter looks controls up by name
        /// in its own name scope, so it must be the grid most recently built by ReportFilter.
        /// </summary>
        private Grid m_repDFGrid = new Grid();

        #endregion publicProperties

        #region Constructor
        /// <summary>
        /// The advanced filter grid shared by every path in this control. m_arrLstControls lists
        /// the space-stripped field names that already have a row in it, which decides between
        /// AddDefaultFilter and ChangeContentOfControl.
        /// </summary>
        AdvanceFilterGrid m_objAdvGrd = new AdvanceFilterGrid() { m_arrLstControls = new ArrayList() };
        Grid m_repGrid;
        Expander m_expAdvanceFilter;
        int m_iScreenId;
        int m_iCompId;
        /// <summary>
        /// Guards the one-time setup in Window_Loaded, because WPF can raise Loaded again when the
        /// control is re-attached to the visual tree.
        /// </summary>
        bool m_bLoad = true;

        /// <summary>
        /// Stores the data source and screen id directly, skipping the FilterDataSource validation
        /// and the ScreenId lookup of ExistingScreenFields. Default controls are built later in
        /// Window_Loaded. Both storyboards come from resources and are null when the keys are
        /// missing, which btnFlip_Click guards against.
        /// </summary>
        public wndFilterAdv(FilterClass.DynamicFilterFields[] arrDataSource, int iScreenId, int iCompId)
        {
            this.InitializeComponent();
            m_bLoad = true;
            m_expAdvanceFilter = new Expander();
            this.CompanyId = iCompId;
            m_arrGetDataSource = arrDataSource;
            m_iScreenId = iScreenId;
            m_sbReverse1 = this.TryFindResource("sbReverse") as Storyboard;
            m_sbFlip1 = this.TryFindResource("sbFlip") as Storyboard;
        }

        /// <summary>
        /// Leaves the data source unset, so the Loaded handler skips building default controls
        /// until FilterDataSource is assigned.
        /// </summary>
        public wndFilterAdv()
        {
            this.InitializeComponent();
            m_bLoad = true;
            m_expAdvanceFilter = new Expander();
            CompanyId = 0;
            m_sbReverse1 = this.TryFindResource("sbReverse") as Storyboard;
            m_sbFlip1 = this.TryFindResource("sbFlip") as Storyboard;
        }
        #endregion constructor
        #region EventHandlers

        #region Form Load
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

            try
            {
                // On the first load only, sets up the expander, builds default controls if a data
                // source exists, configures the saved-search UI, and optionally flips to the
                // advanced face.
                if (m_bLoad == true)
                {
                    m_expAdvanceFilter.Header = "Advance Filter";
                    m_expAdvanceFilter.BorderBrush = Brushes.Black;
                    m_expAdvanceFilter.Visibility = System.Windows.Visibility.Visible;

                    if (m_arrGetDataSource != null)
                    {
                        m_expAdvanceFilter.Content = m_objAdvGrd;
                        ReportFilter();
                    }

                    if (m_bSaveSearch == true)
                    {
                        // Fetches saved-filter names for the current screen id. Any ScreenId set
                        // after loading does not refresh this list.
                        LoadSavedFilterHeaders(m_iScreenId);                                                           
                    }
                    else
                    {
                        lblLoadSavedSearch.Visibility = System.Windows.Visibility.Collapsed;
                        cmbLoadSavedSearch.Visibility = System.Windows.Visibility.Collapsed;
                        btnSave.Visibility = System.Windows.Visibility.Collapsed;
                        btnok.Visibility = System.Windows.Visibility.Collapsed;
                    }

                    m_bLoad = false;
                    this.btnCustomise.Visibility = this.ShowCustomizationButton;

                    // Checks the same conditions as the ShowAdvanceFilterOnLoading setter,
                    // covering the case where the properties were assigned before the query
                    // existed or before the control loaded.
                    if (this.ShowAdvanceFilterOnLoading && this.AdvanceFilterQuery != null && this.AdvanceFilterQuery.Length > 0 && this.FlipStyle)
                    {
                        m_bCheckFlip = false;
                        btnFlip_Click(this.btnFlip, new RoutedEventArgs());
                    }
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion

        #region FlipStyle
        /// <summary>
        /// Whether the expander lives on the flip-able back grid (true) or directly in GridMain
        /// (false).
        /// </summary>
        bool m_bFlip;
        /// <summary>
        /// Decides which face the next btnFlip_Click call shows: true plays sbReverse and shows the
        /// default face, false plays sbFlip and shows the advanced face. btnFlip_Click inverts it
        /// after each play, and callers set it first to force a particular face.
        /// </summary>
        bool m_bCheckFlip;
        Storyboard m_sbFlip1;
        Storyboard m_sbReverse1;
        bool m_bSaveSearch;
        Visibility m_ShowCustomizationButton;
        /// <summary>
        /// Field ids chosen for this screen, filled from ScreenId or the customise dialog. When
        /// non-empty it overrides IsDefault in ReportFilter and filters out fields in
        /// LoadControlsToGrid.
        /// </summary>
        List<IdNameTag> ExistingScreenFields;
        bool m_ShowAdvanceFilterOnLoading;

        /// <summary>
        /// The expander is first detached and its name unregistered from both grids, because
        /// RegisterName throws if the name already exists in a name scope and an element can have
        /// only one parent. This makes the method safe to call on every FlipStyle change.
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

            // Without flip style, the expander sits in GridMain at row 7 spanning 7 columns,
            // starts expanded, and the flip button is hidden.
            if (!m_bFlip)
            {

                Grid.SetColumn(m_expAdvanceFilter, 0);
                Grid.SetColumnSpan(m_expAdvanceFilter, 7);
                Grid.SetRow(m_expAdvanceFilter, 7);
                m_expAdvanceFilter.Name = "expAdvanceFilter";                
                GridMain.RegisterName("expAdvanceFilter", m_expAdvanceFilter);
                GridMain.Children.Add(m_expAdvanceFilter);
                m_expAdvanceFilter.IsExpanded = true;
                btnFlip.Visibility = Visibility.Collapsed;
                return;
            }

            // With flip style, the expander goes to row 0 of the back grid. Setting m_bCheckFlip
            // to true before the click call always lands on the default face.
            Grid.SetColumn(m_expAdvanceFilter, 0);
            Grid.SetColumnSpan(m_expAdvanceFilter, 7);
            Grid.SetRow(m_expAdvanceFilter, 0);
            m_expAdvanceFilter.Name = "expAdvanceFilter";
            GrdBack.RegisterName("expAdvanceFilter", m_expAdvanceFilter);
            GrdBack.Children.Add(m_expAdvanceFilter);
            btnFlip.Visibility = Visibility.Visible;

            m_bCheckFlip = true; btnFlip_Click(btnFlip, new RoutedEventArgs());
        }
        #endregion flipStyle

        #region DefaultFilter
        /// <summary>
        /// Rebuilds the default-filter area from scratch. The previous container grid is emptied,
        /// then a new grid with its own name scope is added to GrdFront at row 3 spanning 7
        /// columns. A group box is placed inside it, holding a nine-column control grid. It is
        /// called after any change to the data source or the screen field selection.
        /// </summary>
        private void ReportFilter()
        {
            try
            {
                if (m_repGrid != null)
                {
                    m_repGrid.Children.RemoveRange(0, m_repGrid.Children.Count);
                }

                #region Create Grid

                m_repGrid = new Grid();
                m_repGrid.Name = "GridDefaultControls";
                // A separate name scope per rebuild lets the group box and controls register fixed
                // names again without colliding with names already registered in the user
                // control's scope.
                System.Windows.NameScope.SetNameScope(m_repGrid, new System.Windows.NameScope());
                Grid.SetColumn(m_repGrid, 0);
                Grid.SetRow(m_repGrid, 3);
                Grid.SetColumnSpan(m_repGrid, 7);
                GrdFront.Children.Add(m_repGrid);

                List<FilterClass.DynamicFilterFields> arrFilterFields = null;
                // With no screen-specific selection, the fields flagged IsDefault are shown.
                // Otherwise the fields whose Id appears in ExistingScreenFields are shown, and
                // IsDefault is rewritten on every field to match. Saved state such as
                // LoadFilterBody's flags is therefore overridden whenever a screen selection
                // exists.
                if (ExistingScreenFields == null || ExistingScreenFields.Count == 0)
                {
                    arrFilterFields = m_arrGetDataSource.Where(p => p.IsDefault == true).ToList();
                }
                else
                {
                    arrFilterFields = new List<FilterClass.DynamicFilterFields>();
                    for (int i = 0; i < m_arrGetDataSource.Length; i++)
                    {
                        if (ExistingScreenFields.Count(p => p.ID == m_arrGetDataSource[i].Id) > 0)
                        {
                            arrFilterFields.Add(m_arrGetDataSource[i]);
                            m_arrGetDataSource[i].IsDefault = true;
                        }
                        else
                        {
                            m_arrGetDataSource[i].IsDefault = false;
                        }
                    }
                }
                

                GroupBox grpView = new GroupBox();
                grpView = AddGroupbox("grpDefaultFilter", "Default Filter");
                Grid.SetRow(grpView, 0);
                Grid.SetColumn(grpView, 0);
                m_repGrid.RegisterName(grpView.Name, grpView);
                m_repGrid.Children.Add(grpView);

                #endregion Create Grid

                // Each row holds two fields. Columns 0 and 8 are 3-pixel margins, columns 1 to 3
                // are the first field's label, spacer and control, column 4 is a 30-pixel gap, and
                // columns 5 to 7 repeat the layout for the second field.
                m_repDFGrid = new Grid();
                System.Windows.NameScope.SetNameScope(m_repDFGrid, new System.Windows.NameScope());

                m_repDFGrid.ColumnDefinitions.Add(AddColumn("3"));//0
                //First control
                m_repDFGrid.ColumnDefinitions.Add(AddColumn("1.5*"));//1
                m_repDFGrid.ColumnDefinitions.Add(AddColumn("Auto"));//2
                m_repDFGrid.ColumnDefinitions.Add(AddColumn("2*"));  //3

                m_repDFGrid.ColumnDefinitions.Add(AddColumn("30"));//4

                //Second control
                m_repDFGrid.ColumnDefinitions.Add(AddColumn("1.5*"));//5
                m_repDFGrid.ColumnDefinitions.Add(AddColumn("Auto"));//6
                m_repDFGrid.ColumnDefinitions.Add(AddColumn("2*"));  //7

                m_repDFGrid.ColumnDefinitions.Add(AddColumn("3")); //8

                // The grid is passed by ref, but LoadControlsToGrid only adds to it and never
                // replaces it.
                LoadControlsToGrid(ref m_repDFGrid, arrFilterFields.ToArray());
                grpView.Content = m_repDFGrid;
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Creating group box
        /// </summary>
        /// <param name="StrName">Group box name</param>
        /// <param name="strHeader">Group box header</param>
        /// <returns>GroupBox copntrol</returns>
        private GroupBox AddGroupbox(string StrName, string strHeader)
        {
            return new GroupBox() { Name = StrName, Header = strHeader };
        }

        /// <summary>
        /// Load constrols into groupbox
        /// </summary>
        /// <param name="repDFGrid">Controls grid</param>
        /// <param name="arrDefFilter">Filter data source</param>
        private void LoadControlsToGrid(ref Grid repDFGrid, FilterClass.DynamicFilterFields[] arrDefFilter)
        {
            try
            {
                int iCol = 1;
                int iRow = 1;
                int iCount = 0;
                if (arrDefFilter.Length > 0)
                {
                    repDFGrid.RowDefinitions.Add(AddRow("1"));
                    repDFGrid.RowDefinitions.Add(AddRow("Auto"));
                }

                for (int i = 0; i < arrDefFilter.Length; i++)
                {
                    // When a screen selection exists, fields not in it are cleared from IsDefault
                    // and skipped without advancing iCount or iCol, so no gap is left for them.
                    if (ExistingScreenFields != null && ExistingScreenFields.Count > 0)
                    {
                        var screenField = ExistingScreenFields.FirstOrDefault(p => p.ID == arrDefFilter[i].Id);
                        if (screenField == null)
                        {
                            arrDefFilter[i].IsDefault = false;
                            continue;
                        }
                    }

                    if (iCount == 4)
                    {
                        iCount = 0;
                        iCol = 1;
                        iRow = iRow + 2;
                        repDFGrid.RowDefinitions.Add(AddRow("1"));
                        repDFGrid.RowDefinitions.Add(AddRow("Auto"));
                    }

                    // Every type except CheckBox places a label at iCol and the control two
                    // columns right. ComboBox and FComboBox share AddCombo. Types without a case
                    // still consume a slot in the layout.
                    switch (arrDefFilter[i].ControlType)
                    {
                        case FilterClass.FilterControlType.DatePicker:
                            AddLabel(arrDefFilter[i], ref repDFGrid, iRow, iCol);
                            AddDatePicker(arrDefFilter[i], ref repDFGrid, iRow, iCol + 2);
                            break;
                        case FilterClass.FilterControlType.TimePicker:
                            AddLabel(arrDefFilter[i], ref repDFGrid, iRow, iCol);
                            AddTimePicker(arrDefFilter[i], ref repDFGrid, iRow, iCol + 2);
                            break;
                        case FilterClass.FilterControlType.OptionControl:
                            AddLabel(arrDefFilter[i], ref repDFGrid, iRow, iCol);
                            AddOptionControl(arrDefFilter[i], ref repDFGrid, iRow, iCol + 2);
                            break;
                        case FilterClass.FilterControlType.ComboBox:
                            AddLabel(arrDefFilter[i], ref repDFGrid, iRow, iCol);
                            AddCombo(arrDefFilter[i], ref repDFGrid, iRow, iCol + 2);
                            break;
                        case FilterClass.FilterControlType.FComboBox:
                            AddLabel(arrDefFilter[i], ref repDFGrid, iRow, iCol);
                            AddCombo(arrDefFilter[i], ref repDFGrid, iRow, iCol + 2);
                            break;

                        case FilterClass.FilterControlType.TextBox:
                            AddLabel(arrDefFilter[i], ref repDFGrid, iRow, iCol);
                            AddTextBox(arrDefFilter[i], ref repDFGrid, iRow, iCol + 2);
                            break;

                        // The check box carries its own caption, so it occupies the label column
                        // and no separate label is created.
                        case FilterClass.FilterControlType.CheckBox:
                            AddCheckBox(arrDefFilter[i], ref repDFGrid, iRow, iCol);
                            break;

                        case FilterClass.FilterControlType.TreeComboBox:
                            AddLabel(arrDefFilter[i], ref repDFGrid, iRow, iCol);
                            AddTreeCombo(arrDefFilter[i], ref repDFGrid, iRow, iCol + 2);
                            break;


                    }
                    iCount = iCount + 2;
                    iCol = iCol + 4;
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Both helpers delegate to FilterCommon, which turns size strings such as "Auto", "2*" or
        /// "30" into row and column definitions.
        /// </summary>
        private RowDefinition AddRow(string StrSize)
        {
            return FilterCommon.AddRow(StrSize);
        }

        private ColumnDefinition AddColumn(string StrSize)
        {
            return FilterCommon.AddColumn(StrSize);
        }

        /// <summary>
        /// Registers the label in the control grid's name scope under "lbl" plus the field name
        /// with spaces removed. Unlike the other Add methods, it does not unregister an existing
        /// name first.
        /// </summary>
        private void AddLabel(FilterClass.DynamicFilterFields objField, ref Grid grd, int iRow, int iCol)
        {
            try
            {
                Label lbl = new Label()
                {
                    Name = "lbl" + objField.FieldName.Replace(" ", ""),
                    VerticalAlignment = VerticalAlignment.Top,
                    Content = objField.FieldHeader
                };

                Grid.SetRow(lbl, iRow);
                Grid.SetColumn(lbl, iCol);
                grd.RegisterName(lbl.Name, lbl);
                grd.Children.Add(lbl);
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// The control name "dtp" plus the stripped field name matters:
        /// defaultFilterControls_LostFocus drops the first three characters to recover the field
        /// key. The Tag carries the field descriptor for the same handler.
        /// </summary>
        private void AddDatePicker(FilterClass.DynamicFilterFields objField, ref Grid grd, int iRow, int iCol)
        {
            try
            {
                FDateTimePicker dtp = new FDateTimePicker()
                {
                    Name = "dtp" + objField.FieldName.Replace(" ", ""),
                    Tag = objField,
                    Height = 24,
                    VerticalAlignment = VerticalAlignment.Top,
                };

                // When the settings request a check box, the picker starts unchecked, and the
                // lost-focus handler ignores it until the user ticks it.
                if (objField.DatePickerSettings != null && objField.DatePickerSettings.ShowCheckBox)
                {
                    dtp.ShowCheckBox = objField.DatePickerSettings.ShowCheckBox;
                    dtp.IsChecked = false;
                }

                dtp.LostFocus += new RoutedEventHandler(defaultFilterControls_LostFocus);
                

                // A stored value is read as an integer date in the global calendar type. Text that
                // does not parse throws, and the catch below shows the message without adding the
                // picker.
                if (objField.Value != "" && objField.Value != null)
                {
                    dtp.Date = (int)new Date(Convert.ToInt32(objField.Value), GlobalPref.CalType);
                }

                Grid.SetRow(dtp, iRow);
                Grid.SetColumn(dtp, iCol);
                if (grd.FindName(dtp.Name) != null)
                {
                    grd.UnregisterName(dtp.Name);
                }
                grd.RegisterName(dtp.Name, dtp);
                grd.Children.Add(dtp);
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Uses the two-character prefix "tp", which is why the lost-focus handler uses
        /// Substring(2) for time pickers. An empty or null Value leaves the picker's own initial
        /// time.
        /// </summary>
        private void AddTimePicker(FilterClass.DynamicFilterFields objField, ref Grid grd, int iRow, int iCol)
        {
            try
            {
                FTimePickerControl tp = new FTimePickerControl()
                {
                    Name = "tp" + objField.FieldName.Replace(" ", ""),
                    Height = 24,
                    VerticalAlignment = VerticalAlignment.Top,
                    Tag = objField,
                };

                tp.LostFocus += new RoutedEventHandler(defaultFilterControls_LostFocus);

                if (objField.Value != null)
                {
                    if (objField.Value.Length > 0)
                    {
                        tp.StringTime = objField.Value;
                    }
                }

                Grid.SetRow(tp, iRow);
                Grid.SetColumn(tp, iCol);
                if (grd.FindName(tp.Name) != null)
                {
                    grd.UnregisterName(tp.Name);
                }

                grd.RegisterName(tp.Name, tp);
                grd.Children.Add(tp);
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Builds an option control. ShowInactive is turned on, and source settings are copied for
        /// the TableOrView and GenderMaster option types only; other types keep the control's
        /// defaults. The two-letter "oc" prefix matches Substring(2) in oc_Leave.
        /// </summary>
        private void AddOptionControl(FilterClass.DynamicFilterFields objField, ref Grid grd, int iRow, int iCol)
        {
            try
            {
                FOptionControl oc = new FOptionControl()
                {
                    Name = "oc" + objField.FieldName.Replace(" ", ""),
                    Tag = objField,
                    Height = 24,
                };

                oc.ShowInactive = true;

                #region set option type settings

                try
                {
                    if (objField.OptionControlSettings != null)
                    {
                        if (objField.OptionControlSettings.Filter != null)
                            oc.Filter = objField.OptionControlSettings.Filter;

                        if (objField.OptionControlSettings.OptionType == OptionControlType.TableOrView)
                        {
                            oc.OptionType = OptionControlType.TableOrView;
                            oc.TableView = objField.OptionControlSettings.TableOrViewName;
                            oc.DisplayColumn = objField.OptionControlSettings.DisplayColumn;
                            oc.PrimaryColumn = objField.OptionControlSettings.PrimaryColumn;
                            oc.IncludeGroups = objField.OptionControlSettings.IncludeGroups;
                        }
                        else if (objField.OptionControlSettings.OptionType == OptionControlType.GenderMaster)
                        {
                            oc.OptionType = OptionControlType.GenderMaster;
                            oc.MasterTypeId = objField.OptionControlSettings.MasterTypeId;
                            oc.IncludeGroups = objField.OptionControlSettings.IncludeGroups;
                        }
                    }
                }
                catch (Exception ex)
                {
                    FMessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }

                #endregion set option type settings

                // Only an all-digit, nonzero value preselects an item. For example, "42" sets
                // SelectedID 42, while "0", "-3" or "abc" leave the selection empty. int.Parse can
                // still throw on a digit string too long for int, which the inner catch reports.
                if (objField.Value != null)
                {
                    if (objField.Value != "" || objField.Value.Length > 0)
                    {
                        try
                        {
                            string strRegExp = @"^\d+$";
                            if (Regex.IsMatch(objField.Value, strRegExp))
                            {
                                if (int.Parse(objField.Value) != 0)
                                {
                                    oc.SelectedID = int.Parse(objField.Value);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            FMessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                }
                // Detaching before attaching keeps a single oc_Leave subscription on this control.
                oc.Leave -= new OptionEventHandler(oc_Leave);
                oc.Leave += new OptionEventHandler(oc_Leave);

                Grid.SetRow(oc, iRow);
                Grid.SetColumn(oc, iCol);
                if (grd.FindName(oc.Name) != null)
                {
                    grd.UnregisterName(oc.Name);
                }
                grd.RegisterName(oc.Name, oc);
                grd.Children.Add(oc);
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// A mandatory combo becomes an FComboBox so the mandatory flag can be set; otherwise a
        /// plain ComboBox is used. ComboBoxSettings is dereferenced unconditionally, so every field
        /// routed here needs it.
        /// </summary>
        private void AddCombo(FilterClass.DynamicFilterFields objField, ref Grid grd, int iRow, int iCol)
        {
            try
            {
                ComboBox cmb = null;
                if (objField.ComboBoxSettings.IsMandatory == true)
                {
                    cmb = new FComboBox();
                    ((FComboBox)cmb).IsMandatory = objField.ComboBoxSettings.IsMandatory;
                }
                else
                {
                    cmb = new ComboBox();
                }
                cmb.Name = "cmb" + objField.FieldName.Replace(" ", "");
                cmb.Height = 24;
                cmb.VerticalAlignment = VerticalAlignment.Top;
                cmb.Tag = objField;

                // Without an item source, one is built from DefaultValue as comma-separated
                // id,name pairs. Example: "1,Yes,2,No" gives two items, ID 1 named Yes and ID 2
                // named No. A trailing unpaired id is dropped because the array length is the
                // count halved. The built array is stored back on the field, so later calls reuse
                // it.
                if (objField.ComboBoxSettings.ComboItemSource == null)
                {
                    if (objField.DefaultValue != null)
                    {
                        // Yes/No combos keep only the names and select by Name, so their
                        // SelectedValue is a string and cmb_SelectionChanged reports id 0 for
                        // them.
                        if (objField.MasterDataType == MasterDataType.YesAndNo)
                        {
                            string[] deaultVal = objField.DefaultValue.Split(',');
                            objField.ComboBoxSettings.ComboItemSource = new IdNamePair[deaultVal.Length / 2];

                            int iTemp1 = 1;
                            int k = 0;
                            for (; iTemp1 < deaultVal.Length; iTemp1 = iTemp1 + 2, k++)
                            {
                                objField.ComboBoxSettings.ComboItemSource[k] = new IdNamePair();

                                objField.ComboBoxSettings.ComboItemSource[k].Name = deaultVal[iTemp1];
                            }
                            cmb.ItemsSource = objField.ComboBoxSettings.ComboItemSource;
                            cmb.DisplayMemberPath = "Name";
                            cmb.SelectedValuePath = "Name";
                        }
                        else
                        {
                            string[] deaultVal = objField.DefaultValue.Split(',');
                            objField.ComboBoxSettings.ComboItemSource = new IdNamePair[deaultVal.Length / 2];

                            int iTemp1 = 1;
                            int k = 0;
                            for (; iTemp1 < deaultVal.Length; iTemp1 = iTemp1 + 2, k++)
                            {
                                objField.ComboBoxSettings.ComboItemSource[k] = new IdNamePair();
                                objField.ComboBoxSettings.ComboItemSource[k].ID = Convert.ToInt32(deaultVal[iTemp1 - 1]);
                                objField.ComboBoxSettings.ComboItemSource[k].Name = deaultVal[iTemp1];
                            }
                            cmb.ItemsSource = objField.ComboBoxSettings.ComboItemSource;
                            cmb.DisplayMemberPath = "Name";
                            cmb.SelectedValuePath = "ID";

                        }
                    }
                }
                else
                {

                    cmb.ItemsSource = objField.ComboBoxSettings.ComboItemSource;
                    cmb.DisplayMemberPath = "Name";
                    cmb.SelectedValuePath = "ID";
                }

                // The initial selection is applied before SelectionChanged is attached, so
                // preloading a value does not create a filter row.
                cmb.SelectedValue = objField.ISelectedId;
                cmb.SelectionChanged += new SelectionChangedEventHandler(cmb_SelectionChanged);

                Grid.SetRow(cmb, iRow);
                Grid.SetColumn(cmb, iCol);
                if (grd.FindName(cmb.Name) != null)
                {
                    grd.UnregisterName(cmb.Name);
                }
                grd.RegisterName(cmb.Name, cmb);
                grd.Children.Add(cmb);
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Builds a text box. An FTextBox is used when requested, carrying type, watermark and
        /// mandatory flag; decimal boxes without a positive precision get 2.
        /// </summary>
        private void AddTextBox(FilterClass.DynamicFilterFields objField, ref Grid grd, int iRow, int iCol)
        {
            try
            {
                TextBox txt = null;
                if (objField.TextboxSettings != null && objField.TextboxSettings.IsFTextBox == true)
                {
                    txt = new FTextBox();
                    ((FTextBox)txt).TextBoxType = objField.TextboxSettings.TextBoxType;
                    ((FTextBox)txt).WaterMarkText = objField.TextboxSettings.WaterMark;
                    ((FTextBox)txt).IsMandatory = objField.TextboxSettings.IsMandatory;
                    if (objField.TextboxSettings.TextBoxType == FTextBox.FTextBoxType.Decimal && objField.TextboxSettings.DecimalPrecision <= 0)
                        ((FTextBox)txt).DecimalPrecision = 2; //Fix for QC #4441
                    else
                        ((FTextBox)txt).DecimalPrecision = objField.TextboxSettings.DecimalPrecision;
                }
                else
                    txt = new TextBox();

                txt.Name = "txt" + objField.FieldName.Replace(" ", "");
                txt.Tag = objField;
                // Only LostFocus is attached here; Enter handling goes through txt_PreviewKeyDown,
                // which reuses the same handler.
                txt.LostFocus += new RoutedEventHandler(defaultFilterControls_LostFocus);
                txt.Height = 24;

                txt.VerticalAlignment = VerticalAlignment.Top;

                if (objField.Value != "")
                {
                    txt.Text = objField.Value;
                }

                Grid.SetRow(txt, iRow);
                Grid.SetColumn(txt, iCol);
                if (grd.FindName(txt.Name) != null)
                {
                    grd.UnregisterName(txt.Name);
                }
                grd.RegisterName(txt.Name, txt);
                grd.Children.Add(txt);
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// The check box starts from the field's IsChecked value. Its "chk" prefix matches
        /// Substring(3) in chk_LostFocus.
        /// </summary>
        private void AddCheckBox(FilterClass.DynamicFilterFields objField, ref Grid grd, int iRow, int iCol)
        {
            try
            {
                CheckBox chk = new CheckBox()
                {
                    Name = "chk" + objField.FieldName.Replace(" ", ""),
                    Content = objField.FieldHeader,
                    IsChecked = objField.IsChecked,
                    Tag = objField,
                };

                Grid.SetRow(chk, iRow);
                Grid.SetColumn(chk, iCol);
                if (grd.FindName(chk.Name) != null)
                {
                    grd.UnregisterName(chk.Name);
                }
                grd.RegisterName(chk.Name, chk);
                chk.LostFocus -= new RoutedEventHandler(chk_LostFocus);
                chk.LostFocus += new RoutedEventHandler(chk_LostFocus);
                grd.Children.Add(chk);
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Places a radio button captioned with the field header, registered under "rb" plus the
        /// stripped field name. It is not reached from LoadControlsToGrid's switch.
        /// </summary>
        private void AddRadioButton(FilterClass.DynamicFilterFields objField, ref Grid grd, int iRow, int iCol)
        {
            try
            {
                RadioButton rb = new RadioButton()
                {
                    Name = "rb" + objField.FieldName.Replace(" ", ""),
                    Tag = objField,
                    Content = objField.FieldHeader,
                };

                Grid.SetRow(rb, iRow);
                Grid.SetColumn(rb, iCol);
                grd.RegisterName(rb.Name, rb);
                grd.Children.Add(rb);
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Builds a tree combo whose items come from TreeViewSettings when present, rendered with
        /// the treeViewDataTemplate resource. The "ctr" prefix is three characters, matching
        /// Substring(3) in ctv_DropDownClosed.
        /// </summary>
        private void AddTreeCombo(FilterClass.DynamicFilterFields objField, ref Grid grd, int iRow, int iCol)
        {
            try
            {
                ComboBoxTreeView ctv = new ComboBoxTreeView();
                ctv.Name = "ctr" + objField.FieldName.Replace(" ", "");
                ctv.Height = 24;
                ctv.VerticalAlignment = VerticalAlignment.Top;
                ctv.DropDownClosed += new EventHandler(ctv_DropDownClosed);
                ctv.Tag = objField;
                ctv.ItemTemplate = this.TryFindResource("treeViewDataTemplate") as DataTemplate;
                try
                {
                    if (objField.TreeViewSettings != null)
                        ctv.ItemsSource = objField.TreeViewSettings.TreeViewModelSource;
                }
                catch (Exception ex)
                {
                    FMessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }

                Grid.SetRow(ctv, iRow); Grid.SetColumn(ctv, iCol);
                Grid.SetRow(ctv, iRow); Grid.SetColumn(ctv, iCol);
                if (grd.FindName(ctv.Name) != null)
                {
                    grd.UnregisterName(ctv.Name);
                }
                grd.RegisterName(ctv.Name, ctv);
                grd.Children.Add(ctv);
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Check box losts focus
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chk_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                string strChk = "";
                string strCompText = "";

                // Uses the routed event's source, which is the check box itself because the
                // handler is attached directly to it.
                CheckBox chk = (CheckBox)e.Source;

                strChk = chk.Name.Substring(3);
                strCompText = chk.IsChecked.ToString();

                FilterClass.DynamicFilterFields Tag = (FilterClass.DynamicFilterFields)chk.Tag;

                if (Tag == null)
                    return;

                // The first change for a field adds an "Equal to" row joined with AND and records
                // the field key. Later changes only update that row. The checked state is sent as
                // text such as "True" or "False".
                if (m_objAdvGrd.m_arrLstControls.Contains(strChk))
                {
                    m_objAdvGrd.ChangeContentOfControl(Tag, strCompText, 0, null);
                }
                else
                {
                    SetControlValue(strChk, strCompText, 0);

                    m_objAdvGrd.m_arrLstControls.Add(strChk);
                    m_objAdvGrd.AddDefaultFilter(Tag, "AND", Tag.FieldHeader, "Equal to", "Value", strCompText, 0, null);
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Combo box selction changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void cmb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Reacts to combo selection. A cleared selection (index -1, as set by ClearFilter) is
            // ignored and adds no row.
            try
            {
                string strCmb = "";
                string strCompText = "";

                ComboBox cmb = (ComboBox)e.Source;
                if (cmb.SelectedIndex == -1)
                    return;

                FilterClass.DynamicFilterFields Tag = (FilterClass.DynamicFilterFields)cmb.Tag;
                if (Tag == null)
                    return;

                strCmb = cmb.Name.Substring(3);
                int itemId = 0;
                // The id is taken only when SelectedValue is an int, meaning the combo selects by
                // ID. SelectedItem is assumed to be an IdNamePair, which holds for both source
                // shapes AddCombo builds.
                if (cmb.SelectedValue != null)
                {
                    if (cmb.SelectedValue is int)
                        itemId = Convert.ToInt32(cmb.SelectedValue);
                    else
                        itemId = 0;

                    strCompText = ((IdNamePair)cmb.SelectedItem).Name;
                }

                // The id is passed twice: once as the selected id and once as the extra value
                // object the grid receives.
                if (m_objAdvGrd.m_arrLstControls.Contains(strCmb))
                {
                    m_objAdvGrd.ChangeContentOfControl(Tag, strCompText, itemId, itemId);
                }
                else
                {
                    SetControlValue(strCmb, strCompText, itemId);

                    m_objAdvGrd.m_arrLstControls.Add(strCmb);
                    m_objAdvGrd.AddDefaultFilter(Tag, "AND", Tag.FieldHeader, "Equal to", "Value", strCompText, (int)itemId, itemId);
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Event when focus is gone from control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void defaultFilterControls_LostFocus(object sender, RoutedEventArgs e)
        {
            // Shared LostFocus handler for date pickers, time pickers and text boxes. It recovers
            // the field key from the control name prefix, the text to compare, an id, and the
            // descriptor from Tag. Any other source type leaves Tag null and exits.
            try
            {
                string strCmp = "";
                string strCompText = "";
                int iSelectedId = 0;
                FilterClass.DynamicFilterFields Tag = null;

                // The checks compare exact runtime types, so a subclass of these controls falls
                // through to the null-Tag return.
                if (e.Source.GetType() == typeof(FDateTimePicker))
                {
                    // An unchecked optional date is ignored. For checked dates, the integer date
                    // becomes the selected id and its formatted text the compare value.
                    if (((FDateTimePicker)e.Source).IsChecked == false)
                        return;
                    strCmp = ((FDateTimePicker)e.Source).Name.Substring(3);
                    strCompText = new Date(((FDateTimePicker)e.Source).Date, GlobalPref.CalType).ToString();
                    iSelectedId = ((FDateTimePicker)e.Source).Date;
                    Tag = (FilterClass.DynamicFilterFields)((FDateTimePicker)e.Source).Tag;

                }
                else if (e.Source.GetType() == typeof(FTimePickerControl))
                {
                    strCmp = ((FTimePickerControl)e.Source).Name.Substring(2);
                    strCompText = ((FTimePickerControl)e.Source).StringTime.ToString();
                    iSelectedId = ((FTimePickerControl)e.Source).Time;
                    Tag = (FilterClass.DynamicFilterFields)((FTimePickerControl)e.Source).Tag;

                }
                else if (e.Source.GetType() == typeof(FTextBox) || e.Source.GetType() == typeof(TextBox))
                {
                    strCmp = ((TextBox)e.Source).Name.Substring(3);
                    strCompText = ((TextBox)e.Source).Text;
                    // Empty text adds no filter, and it does not remove a row added earlier.
                    if (strCompText.Length == 0)
                        return;

                    Tag = (FilterClass.DynamicFilterFields)((TextBox)e.Source).Tag;

                }

                if (Tag == null)
                    return;


                if (m_objAdvGrd.m_arrLstControls.Contains(strCmp))
                {
                    m_objAdvGrd.ChangeContentOfControl(Tag, strCompText, iSelectedId, null);
                }
                else
                {
                    // New rows from these controls join with OR, unlike the AND used by combos,
                    // check boxes, option controls and tree combos. Text and Yes/No fields compare
                    // with "Contains"; dates, times and other types use "Equal to". The id written
                    // back to the data source here is always 0.
                    SetControlValue(strCmp, strCompText, 0);

                    m_objAdvGrd.m_arrLstControls.Add(strCmp);

                    if (Tag.MasterDataType == MasterDataType.Text || Tag.MasterDataType == MasterDataType.YesAndNo)
                    {
                        m_objAdvGrd.AddDefaultFilter(Tag, "OR", Tag.FieldHeader, "Contains", "Value", strCompText, iSelectedId, null);
                    }
                    else
                    {
                        m_objAdvGrd.AddDefaultFilter(Tag, "OR", Tag.FieldHeader, "Equal to", "Value", strCompText, iSelectedId, null);

                    }
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Resets every default control to its empty state: unchecked, no selection, today's date,
        /// option id -1, blank text, current time. It then clears the advanced grid. Tree combos
        /// have no case and keep their selection. The data source's Value fields are not reset.
        /// </summary>
        public void ClearFilter()
        {
            try
            {

                if (m_arrGetDataSource == null)
                {
                    return;
                }

                var resultDefaultFilter = m_arrGetDataSource.Where(p => p.IsDefault == true);
                foreach (var itemDefaultFilter in resultDefaultFilter)
                {
                    switch (itemDefaultFilter.ControlType)
                    {
                        case FilterClass.FilterControlType.CheckBox:
                            // Controls are found by the same prefix-plus-stripped-name scheme used
                            // when they were registered in m_repDFGrid's name scope. A control
                            // that was never built returns null and is skipped.
                            CheckBox chk = (CheckBox)m_repDFGrid.FindName("chk" + itemDefaultFilter.FieldName.Replace(" ", ""));
                            if (chk != null) chk.IsChecked = false;
                            break;

                        case FilterClass.FilterControlType.ComboBox:
                        case FilterClass.FilterControlType.FComboBox:
                            ComboBox cmb = (ComboBox)m_repDFGrid.FindName("cmb" + itemDefaultFilter.FieldName.Replace(" ", ""));
                            if (cmb != null) cmb.SelectedIndex = -1;
                            break;

                        case FilterClass.FilterControlType.DatePicker:
                            FDateTimePicker dtp = (FDateTimePicker)m_repDFGrid.FindName("dtp" + itemDefaultFilter.FieldName.Replace(" ", ""));
                            if (dtp != null) dtp.SelectedDate = DateTime.Today;
                            break;

                        case FilterClass.FilterControlType.OptionControl:
                            FOptionControl oc = (FOptionControl)m_repDFGrid.FindName("oc" + itemDefaultFilter.FieldName.Replace(" ", ""));
                            if (oc != null) oc.SelectedID = -1;
                            break;

                        case FilterClass.FilterControlType.TextBox:
                            TextBox txt = (TextBox)m_repDFGrid.FindName("txt" + itemDefaultFilter.FieldName.Replace(" ", ""));
                            if (txt != null) txt.Text = "";
                            break;

                        case FilterClass.FilterControlType.TimePicker:
                            FTimePickerControl tp = (FTimePickerControl)m_repDFGrid.FindName("tp" + itemDefaultFilter.FieldName.Replace(" ", ""));
                            if (tp != null) tp.Time = Time.Now.Value;
                            break;


                    }
                }

                // Clearing also replaces the tracked-control list, so the next edit of any default
                // control adds a new row instead of updating a removed one.
                ClearAdvanceFilterGrid();
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Key event fires, when enter is pressed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void txt_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                if (e.Key == System.Windows.Input.Key.Enter)
                {
                    // Pressing Enter builds a LostFocus-style event with the text box as Source,
                    // so the shared handler treats it exactly like leaving the field.
                    defaultFilterControls_LostFocus(sender, new RoutedEventArgs() { RoutedEvent = TextBox.LostFocusEvent, Source = sender });
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Sets control value
        /// </summary>
        /// <param name="strControlName">Control name</param>
        /// <param name="strCmpText">Selected text</param>
        /// <param name="iSelectedId">Selected Id</param>
        private void SetControlValue(string strControlName, string strCmpText, int iSelectedId)
        {
            // Every entry whose FieldName equals the key gets the value, since the loop does not
            // stop at the first match. The selected id is stored only for ComboBox and
            // OptionControl fields, which GetFilterBody later saves in place of Value.
            for (int i = 0; i < m_arrGetDataSource.Length; i++)
            {
                if (m_arrGetDataSource[i].FieldName == strControlName)
                {
                    m_arrGetDataSource[i].Value = strCmpText;
                    if (m_arrGetDataSource[i].ControlType == FilterClass.FilterControlType.ComboBox ||
                        m_arrGetDataSource[i].ControlType == FilterClass.FilterControlType.OptionControl)
                    {
                        m_arrGetDataSource[i].ISelectedId = iSelectedId;
                    }
                }
            }
        }

        /// <summary>
        /// Event fires when focus is gone from the option control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="o"></param>
        void oc_Leave(object sender, OptionArgs o)
        {
            // Ignores option controls with no real selection (-1 or 0). Otherwise it follows the
            // same add-or-update pattern as the other handlers, using the selected id and the
            // displayed text.
            try
            {
                string strOption = "";
                string strCompText = "";
                if (((FOptionControl)sender).SelectedID == -1 || ((FOptionControl)sender).SelectedID == 0)
                    return;

                FilterClass.DynamicFilterFields Tag = (FilterClass.DynamicFilterFields)((FOptionControl)sender).Tag;

                if (Tag == null)
                    return;

                strOption = ((FOptionControl)sender).Name.Substring(2);
                strCompText = ((FOptionControl)sender).Text.ToString();

                if (m_objAdvGrd.m_arrLstControls.Contains(strOption))
                {
                    m_objAdvGrd.ChangeContentOfControl(Tag, strCompText, ((FOptionControl)sender).SelectedID, null);
                }
                else
                {
                    SetControlValue(strOption, strCompText, ((FOptionControl)sender).SelectedID);

                    m_objAdvGrd.m_arrLstControls.Add(strOption);
                    m_objAdvGrd.AddDefaultFilter(Tag, "AND", Tag.FieldHeader, "Equal to", "Value", strCompText, ((FOptionControl)sender).SelectedID, null);
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// TreeCombo combo box event when drop down closed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ctv_DropDownClosed(object sender, EventArgs e)
        {
            // Reacts when the tree combo's drop-down closes. It returns if the drop-down is still
            // open or nothing is selected. A selected ComboTreeViewModel supplies Title and Id;
            // other item types leave empty text and id 0. The selected item itself is passed to
            // the grid as the extra value.
            try
            {
                ComboBoxTreeView ctv = (ComboBoxTreeView)sender;
                if (ctv == null) return;
                object Tag = ctv.Tag;
                string strCmp = string.Empty;
                if (ctv.IsDropDownOpen == true)
                    return;
                try
                {
                    if (ctv.SelectedItem != null)
                    {
                        string strCtv = "";
                        strCtv = ctv.Name.Substring(3);

                        FilterClass.DynamicFilterFields dynamicFF = Tag as FilterClass.DynamicFilterFields;
                        if (dynamicFF == null) return;
                        int iSelectedID = 0;

                        if (ctv.SelectedItem is ComboTreeViewModel)
                        {
                            ComboTreeViewModel tempTreeModel = ctv.SelectedItem as ComboTreeViewModel;
                            strCmp = tempTreeModel.Title;
                            iSelectedID = tempTreeModel.Id;

                        }

                        if (m_objAdvGrd.m_arrLstControls.Contains(strCtv))
                        {
                            m_objAdvGrd.ChangeContentOfControl(dynamicFF, strCmp, iSelectedID, ctv.SelectedItem);
                        }
                        else
                        {
                            SetControlValue(strCtv, strCmp, iSelectedID);

                            m_objAdvGrd.m_arrLstControls.Add(strCtv);
                            m_objAdvGrd.AddDefaultFilter(dynamicFF, "AND", dynamicFF.FieldHeader, "Equal to", "Value", strCmp, iSelectedID, ctv.SelectedItem);
                        }
                    }
                }
                catch (Exception ex)
                {
                    FMessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            { }
        }
        #endregion DefaultFilter

        #region Save Filter

        /// <summary>
        /// Fills the saved-search combo with the names of the filters saved for this company and
        /// screen, displaying Name and selecting by ID. It gives keyboard focus to the combo first.
        /// It returns silently when there is no application or no "CommonServer" address.
        /// </summary>
        private void LoadSavedFilterHeaders(int iScreenId)
        {
            try
            {
                System.Windows.Input.Keyboard.Focus(this.cmbLoadSavedSearch);

                int resultFlag = 0; string resultMsg = "";

                if (Application.Current == null || Application.Current.Properties["CommonServer"] == null)
                    return;

                FControls.CommonService.OptionServiceClient objOptionService = new FControls.CommonService.OptionServiceClient("wsHttpCommon", Application.Current.Properties["CommonServer"].ToString());
                FilterHeaderStruct[] strFilterheader = objOptionService.getFilterHeader(m_iCompId, iScreenId, ref resultFlag, ref resultMsg);
                objOptionService.Close();

                // An error is shown only when the service reports failure and returns no headers;
                // a failure flag with headers still fills the list.
                if (resultFlag == 0 && strFilterheader.Length == 0)
                {
                    FMessageBox.Show(resultMsg, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                List<IdNamePair> lstIdnp = new List<IdNamePair>();

                foreach (FilterHeaderStruct fh in strFilterheader)
                {
                    lstIdnp.Add(new IdNamePair() { ID = fh.FilterId, Name = fh.FilterName });
                }



                cmbLoadSavedSearch.ItemsSource = lstIdnp;
                cmbLoadSavedSearch.DisplayMemberPath = "Name";
                cmbLoadSavedSearch.SelectedValuePath = "ID";

            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Builds the field snapshot and the advanced query for this filter id and sends both to
        /// the service. iFilterId is passed by ref to saveFilter, and btnSave_Click then uses the
        /// value it holds to reselect the saved entry. A zero result flag shows the service
        /// message.
        /// </summary>
        private void SaveFilter(ref int iFilterId, string strFilterName)
        {
            try
            {
                FilterBody[] objFilterBody = GetFilterBody(iFilterId);
                FilterQuery[] objFilterQuery = m_objAdvGrd.CreateAdvanceFilterQuery(iFilterId);

                int resultFlag = 0;
                string resultMsg = "";

                if (Application.Current == null || Application.Current.Properties["CommonServer"] == null)
                    return;


                FControls.CommonService.OptionServiceClient objOptionService = new FControls.CommonService.OptionServiceClient("wsHttpCommon", Application.Current.Properties["CommonServer"].ToString());
                objOptionService.saveFilter(CompanyId, m_iScreenId, ref iFilterId, strFilterName, objFilterBody, objFilterQuery, ref resultFlag, ref resultMsg);
                objOptionService.Close();

                if (resultFlag == 0)
                {
                    FMessageBox.Show(resultMsg, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                else
                {
                    FMessageBox.Show("Filter created successfully", "Message", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Produces one FilterBody per data source field, whether or not it is shown. Every field's
        /// OptionControlSettings is read, so each needs a non-null settings object, and ComboBox
        /// fields also need an item source. ComboBox and OptionControl store ISelectedId, with 0
        /// saved as "". Dates are re-encoded as integers via DateTime.Parse and Date.DateToInt.
        /// </summary>
        public FilterBody[] GetFilterBody(int iFilterId)
        {
            FilterClass.DynamicFilterFields[] arrDynamicFilter = m_arrGetDataSource;
            FilterBody[] objFilterBody = new FilterBody[arrDynamicFilter.Length];
            int i = 0;
            foreach (FilterClass.DynamicFilterFields objDynField in arrDynamicFilter)
            {
                objFilterBody[i] = new FilterBody();
                objFilterBody[i].FilterId = iFilterId;
                objFilterBody[i].FilterBodyId = objDynField.Id;
                objFilterBody[i].ControlType = (int)objDynField.ControlType;
                objFilterBody[i].FieldName = objDynField.FieldName;
                objFilterBody[i].TableOrViewName = objDynField.OptionControlSettings.TableOrViewName;
                objFilterBody[i].DisplayColumn = objDynField.OptionControlSettings.DisplayColumn;
                objFilterBody[i].PrimaryColumn = objDynField.OptionControlSettings.PrimaryColumn;
                objFilterBody[i].Value = (objDynField.Value == null ? "" : objDynField.Value);
                objFilterBody[i].IsDefault = objDynField.IsDefault;

                if (objDynField.ControlType == FilterClass.FilterControlType.ComboBox)
                {
                    objFilterBody[i].ListItems = new List<FilterItem>();
                    for (int j = 0; j < objDynField.ComboBoxSettings.ComboItemSource.Length; j++)
                    {
                        FilterItem fi = new FilterItem();
                        fi.ItemId = objDynField.ComboBoxSettings.ComboItemSource[j].ID;
                        fi.ItemName = objDynField.ComboBoxSettings.ComboItemSource[j].Name;
                        objFilterBody[i].ListItems.Add(fi);
                    }
                    objFilterBody[i].Value = (objDynField.ISelectedId == 0 ? "" : objDynField.ISelectedId.ToString());
                }

                if (objDynField.ControlType == FilterClass.FilterControlType.OptionControl)
                {
                    objFilterBody[i].Value = (objDynField.ISelectedId == 0 ? "" : objDynField.ISelectedId.ToString());
                }

                if (objDynField.ControlType == FilterClass.FilterControlType.DatePicker && !string.IsNullOrEmpty(objDynField.Value))
                {
                    objFilterBody[i].Value = Date.DateToInt(DateTime.Parse(objDynField.Value)).ToString();
                }
                i++;
            }

            return objFilterBody;
        }

        /// <summary>
        /// For a combo field, reports true and, when asked for an id, turns the compare text into
        /// the item id. Example: with items 1 Yes and 2 No, "No" becomes "2", while empty text
        /// becomes the field's ISelectedId. A name with no matching item throws on the [0] index.
        /// Non-combo or unknown fields return false and leave the text unchanged.
        /// </summary>
        private bool CheckComboField(string strSelectedField, ref string strCompareText, bool bGetId)
        {
            FilterClass.DynamicFilterFields[] arrDF = m_arrGetDataSource.Where(p => p.FieldName == strSelectedField).ToArray();
            if (arrDF.Length > 0)
            {
                if (arrDF[0].ControlType == FilterClass.FilterControlType.ComboBox)
                {
                    if (bGetId)
                    {
                        if (strCompareText.Length == 0)
                        {
                            strCompareText = arrDF[0].ISelectedId.ToString();
                        }
                        else
                        {
                            string strCmpText = strCompareText;
                            strCompareText = (arrDF[0].ComboBoxSettings.ComboItemSource.Where(p => p.Name == strCmpText).ToArray())[0].ID.ToString();
                        }
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Loads a saved filter. Call type 0 rebuilds the default controls from the saved bodies
        /// before loading the advanced rows; any other value loads only the rows, as
        /// ReLoadDefaultFilter does after rebuilding itself. The tracked-control list is emptied
        /// first so edits afterwards add fresh rows.
        /// </summary>
        private void LoadFilter(int iFilterId, int iCallType)
        {
            int resultFlag = 0;
            string resultMsg = "";
            try
            {
                //Remove the old rows
                m_objAdvGrd.m_arrLstControls.RemoveRange(0, m_objAdvGrd.m_arrLstControls.Count);

                FilterBody[] objFilterBody = new FilterBody[0];
                FilterQuery[] objFilterQuery = new FilterQuery[0];

                if (Application.Current == null || Application.Current.Properties["CommonServer"] == null)
                    return;

                FControls.CommonService.OptionServiceClient objOptionService = new FControls.CommonService.OptionServiceClient("wsHttpCommon", Application.Current.Properties["CommonServer"].ToString());
                objOptionService.Open();
                objOptionService.getFilter(CompanyId, iFilterId, ref objFilterBody, ref objFilterQuery, ref resultFlag, ref resultMsg);
                objOptionService.Close();

                if (iCallType == 0)
                {
                    LoadFilterBody(objFilterBody);
                }
                m_objAdvGrd.LoadFilterQuery(objFilterQuery);

            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Copies the saved bodies onto the data source by FieldName and marks only those fields
        /// IsDefault, then rebuilds the default controls. A non-empty ExistingScreenFields
        /// overrides these flags again inside ReportFilter.
        /// </summary>
        private void LoadFilterBody(FilterBody[] arrFilterBody)
        {
            //Make IsDefault to false
            for (int k = 0; k < m_arrGetDataSource.Length; k++)
            {
                m_arrGetDataSource[k].IsDefault = false;
            }


            foreach (FilterBody objFilterBody in arrFilterBody)
            {
                for (int j = 0; j < m_arrGetDataSource.Length; j++)
                {
                    if (m_arrGetDataSource[j].FieldName == objFilterBody.FieldName)
                    {
                        m_arrGetDataSource[j].Id = objFilterBody.FilterBodyId;
                        m_arrGetDataSource[j].FieldName = objFilterBody.FieldName;
                        int type = objFilterBody.ControlType;
                        m_arrGetDataSource[j].ControlType = (FilterClass.FilterControlType)type;
                        m_arrGetDataSource[j].Value = objFilterBody.Value;
                        // For combo bodies, saved items overwrite the existing item array in place
                        // and a non-empty value becomes ISelectedId. For date bodies, an integer
                        // value is turned back into a short date string; values containing a space
                        // are left as stored.
                        if (type == 3)//Combobox 
                        {
                            LoadComboBoxItems(objFilterBody.ListItems, m_arrGetDataSource[j]);
                            if (objFilterBody.Value != "")
                                m_arrGetDataSource[j].ISelectedId = Convert.ToInt32(objFilterBody.Value);
                        }
                        else if (type == 0 && (objFilterBody.Value.Length > 0) && objFilterBody.Value != null && !objFilterBody.Value.Contains(" "))// Datefield
                        {
                            m_arrGetDataSource[j].Value = new Date(GlobalPref.CalType).IntToDate(Convert.ToInt32(objFilterBody.Value)).ToShortDateString();
                        }
                        // OptionControlSettings is dereferenced for every matched field regardless
                        // of control type.
                        m_arrGetDataSource[j].OptionControlSettings.TableOrViewName = objFilterBody.TableOrViewName;
                        m_arrGetDataSource[j].OptionControlSettings.DisplayColumn = objFilterBody.DisplayColumn;
                        m_arrGetDataSource[j].OptionControlSettings.PrimaryColumn = objFilterBody.PrimaryColumn;
                        m_arrGetDataSource[j].IsDefault = true;
                    }
                }
            }
            ReportFilter();
        }

        /// <summary>
        /// The reverse of CheckComboField: for a combo field, it turns an item id string into that
        /// item's name. Example: "2" with items 1 Yes and 2 No gives "No". It returns false for
        /// non-combo or unknown fields.
        /// </summary>
        private bool CheckComboAndGetName(string strSelectField, ref string strCompareValue, string strItemId)
        {

            FilterClass.DynamicFilterFields[] arrDF = m_arrGetDataSource.Where(p => p.FieldName == strSelectField).ToArray();
            if (arrDF.Length > 0)
            {
                if (arrDF[0].ControlType == FilterClass.FilterControlType.ComboBox)
                {
                    strCompareValue = (arrDF[0].ComboBoxSettings.ComboItemSource.Where(p => p.ID == Convert.ToInt32(strItemId)).ToArray())[0].Name;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Overwrites ComboItemSource entries by position instead of replacing the array, so the
        /// array must already have at least as many entries as the saved list. Otherwise the index
        /// error is caught and shown after the earlier items have been copied.
        /// </summary>
        private void LoadComboBoxItems(List<FilterItem> lstItemSource, FilterClass.DynamicFilterFields dynamicFilterFields)
        {
            try
            {
                int i = 0;
                foreach (FilterItem fi in lstItemSource)
                {
                    dynamicFilterFields.ComboBoxSettings.ComboItemSource[i].ID = fi.ItemId;
                    dynamicFilterFields.ComboBoxSettings.ComboItemSource[i].Name = fi.ItemName;
                    i++;
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion Save Filter

        #region ReLoadDefaultFilter

        /// <summary>
        /// Takes the customised data source, rebuilds the default controls, and reapplies the
        /// advanced rows of the currently selected saved search without reloading its field bodies.
        /// </summary>
        public void ReLoadDefaultFilter(FilterClass.DynamicFilterFields[] arrGetDataSource)
        {
            m_arrGetDataSource = arrGetDataSource;

            ReportFilter();

            if (cmbLoadSavedSearch.SelectedValue != null)
            {
                LoadFilter((int)cmbLoadSavedSearch.SelectedValue, 1);
            }
        }

        #endregion ReLoadDefaultFilter

        #region btnAddAdvanceFilter_Click
        private void btnAddAdvanceFilter_Click(object sender, RoutedEventArgs e)
        {
            m_objAdvGrd.AddAdvanceFilterRow();
        }
        #endregion btnAddAdvanceFilter_Click

        #region btnCustomise_Click
        /// <summary>
        /// Opens the customise dialog modally. On confirmation, ExistingScreenFields is updated
        /// before the reload because ReportFilter reads it to decide which fields to show.
        /// </summary>
        private void btnCustomise_Click(object sender, RoutedEventArgs e)
        {
            if (m_arrGetDataSource != null && m_arrGetDataSource.Length > 0)
            {
                wndLoadDefaultFilter objLoadFilter =
                    new wndLoadDefaultFilter(m_arrGetDataSource, this);
                objLoadFilter.ScreenId = this.ScreenId;
                objLoadFilter.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                objLoadFilter.ShowDialog();
                if (objLoadFilter.Result)
                {
                    this.ExistingScreenFields = objLoadFilter.ExistingScreenFields;
                    this.ReLoadDefaultFilter(objLoadFilter.GetDataSource);
                }
            }
            else
            {
                FMessageBox.Show("No controls available to customize", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }
        #endregion btnCustomise_Click

        #region btnok_Click
        /// <summary>
        /// CheckFilterFormat returning true stops here, and any problem is left for the grid to
        /// report. Otherwise a non-empty generated query string is shown in a message box.
        /// </summary>
        private void btnok_Click(object sender, RoutedEventArgs e)
        {
            string strCol = "";
            if (m_objAdvGrd.CheckFilterFormat() == true)
                return;
            try
            {
                strCol = m_objAdvGrd.GetFilterString();
                if (strCol.Length > 0)
                    FMessageBox.Show(strCol, "Query String", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion btnok_Click

        #region btnSave_Click
        /// <summary>
        /// The editable saved-search combo doubles as the name box. A selected existing entry saves
        /// under its id; typed new text saves with id 0. The list is then refreshed and the entry
        /// reselected.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (cmbLoadSavedSearch.Text.Length == 0)
            {
                FMessageBox.Show("Enter Name of the Filter", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            if (m_objAdvGrd.CheckFilterFormat() == true)
                return;

            int iFilterId = 0;
            if (cmbLoadSavedSearch.SelectedValue != null)
                iFilterId = (int)cmbLoadSavedSearch.SelectedValue;

            try
            {
                SaveFilter(ref iFilterId, cmbLoadSavedSearch.Text);

                if (m_bSaveSearch == true)
                    LoadSavedFilterHeaders(m_iScreenId);

                // Reselecting fires cmbLoadSavedSearch_SelectionChanged, which reloads the filter
                // that was just saved.
                cmbLoadSavedSearch.SelectedValue = iFilterId;
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }
        #endregion btnSave_Click

        #region btnFlip_Click
        private void btnFlip_Click(object sender, RoutedEventArgs e)
        {
            // The caption and tooltip describe the face the next click will switch to: "A" offers
            // the advanced face and "D" the default face. m_bCheckFlip is inverted inside each
            // branch only when its storyboard guard passes, so with missing resources the face
            // never changes.
            this.btnFlip.Content = (m_bCheckFlip ? "A" : "D");
            this.btnFlip.ToolTip = (m_bCheckFlip ? "Change to Advance Filter" : "Change to Default Filter");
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
                    m_sbFlip1.Begin(this);
                    btnCustomise.Visibility = System.Windows.Visibility.Hidden;
                    m_expAdvanceFilter.IsExpanded = true;
                    m_bCheckFlip = true;
                }
            }
        }

        #endregion btnFlip_Click

        #region cmbLoadSavedSearch_SelectionChanged

        /// <summary>
        /// Choosing a saved search reloads both its field values and its advanced rows (call type
        /// 0).
        /// </summary>
        private void cmbLoadSavedSearch_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cmbLoadSavedSearch.SelectedValue != null)
            {
                LoadFilter((int)cmbLoadSavedSearch.SelectedValue, 0);
            }
        }

        #endregion cmbLoadSavedSearch_SelectionChanged

        #endregion EventHandlers  /"

        #region Public Methods
        /// <summary>
        /// Get the advance filter string that is passed from outside the control
        /// </summary>
        /// <param name="objAdvFilter"></param>
        /// <returns></returns>
        public string GetFilterString(AdvanceFilterQuery[] objAdvFilter)
        {
            // Builds a query string from rows supplied by the caller instead of from the grid's
            // current rows.
            return m_objAdvGrd.GetFilterString(objAdvFilter);
        }

        /// <summary>
        /// Besides emptying the grid, it replaces the tracked-control list so default controls add
        /// new rows on their next edit.
        /// </summary>
        public void ClearAdvanceFilterGrid()
        {
            m_objAdvGrd.Clear();
            m_objAdvGrd.m_arrLstControls = new System.Collections.ArrayList();
        }

        #endregion Public Methods

        #endregion Public Events, Properties and Constructors  "/

    }
}

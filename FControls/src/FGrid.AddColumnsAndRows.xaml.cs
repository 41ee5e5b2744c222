/*
 * Builds the grid's column layout and changes its rows. AddColumn sizes the cell store m_arrData
 * for whichever source is bound: an existing store, an object list, an array source, or none. It
 * then creates one hidden editing control per column through AddControl and records each control's
 * column slot in a per-type list. It also fills per-column arrays for width, freezing, hiding,
 * sorting, names and bound property names, and hands widths and precisions to the totals grid.
 * Columns are added with AddColumnToGrid before AddColumn runs, and AddColumn runs before any rows
 * are added. The row methods grow the grid through AddRowToGrid, rebuild or shift m_arrData so
 * rows keep their order, and fill a new row through AddClassValues or Add2DValues, while the
 * delete methods turn 0-based caller indexes into 1-based grid rows.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using Focus.Common.DataStructs;
using System.Collections.Generic;
using System.Windows.Threading;
using System.Windows.Documents;


namespace FControls
{
    /// <summary>
    /// Interaction logic for FGrid.xaml
    /// </summary>

    #region public class FGrid : Grid

    public partial class FGrid : Grid
    {

        #region ="Grid methods"

        #region ="Add Columns Methods"

        /// <summary>
        /// Add a new column to grid, call this method after setting all the properties and before adding any rows.
        /// the methods adds control based on the column type if it is combobox,textbox,datekpicker etc.
        /// </summary>
        public void AddColumn()
        {
            int J = 0 ;
            
            m_strSelectedRow = string.Empty;
            bool blnAdded = false;

            // Both run before any sizing below, which reads GridRows, Columns and the bound
            // sources.
            ReInitializeVariables();
            FillDataStructure();


            // The first branch that matches sets the width of each row in m_arrData. An existing
            // store is widened, a bound object list or array source sets m_iBindingColumns, and
            // with nothing bound each row gets one slot per column plus one.
            if (m_arrData != null)
            {
                object[][] arrTempData;

                //Next 4 lines of strange code. Just to avoid collectoin changed error while looping
                //the data collection
                arrTempData = new object[GridRows + 1][];
                // The existing row values are copied into new, wider row arrays, so values already
                // stored keep their row and column positions while columns are added.
                for (J = 0; J < GridRows + 1; J++)
                {
                    arrTempData[J] = new object[Columns.Count + 1];
                }
                // Each existing row's values are copied into the new row array of the same index. A
                // row already wider than that, as sized for a bound source, keeps its width.
                for (J = 0; J < arrTempData.Length && J < m_arrData.Length; J++)
                {
                    if (m_arrData[J] == null)
                        continue;
                    if (m_arrData[J].Length > arrTempData[J].Length)
                        arrTempData[J] = new object[m_arrData[J].Length];
                    Array.Copy(m_arrData[J], arrTempData[J], m_arrData[J].Length);
                }
                // Old rows past GridRows + 1 are dropped here, since only rows copied into
                // arrTempData survive.
                m_arrData = arrTempData;
            }
            else if (m_objDataSource != null)
            {
                if (m_objDataSource.Length != 0)
                {
                    // The width comes from the first element's type alone, so every element is
                    // taken to share its public fields and properties.
                    object objClass = m_objDataSource[0];

                    // Example: a class with 2 public instance fields and 3 properties gives 5, or
                    // 6 with the row header visible, before GetColumnLength is added.
                    FieldInfo[] fi = objClass.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance);
                    PropertyInfo[] pi = objClass.GetType().GetProperties();
                    //one extra column to store the row header data when it is visible
                    m_iBindingColumns = (RowHeaderVisible == true ? fi.Length + pi.Length + 1 : fi.Length + pi.Length);
                }
                else
                {
                    // An empty list has no type to inspect, so the declared columns plus one set
                    // the width.
                    m_iBindingColumns = Columns.Count + 1;
                }

                // GetColumnLength is added only for an object list, not for an array source.
                m_iBindingColumns = m_iBindingColumns + GetColumnLength();

                m_arrData = new object[GridRows + 1][];

                for (J = 0; J < GridRows + 1; J++)
                {
                    m_arrData[J] = new object[m_iBindingColumns];
                }
            }
            else if (m_arrDataSorce != null)
            {
                // The width follows the first source row, and rows of other lengths are not
                // checked here. Example: a first row of 4 values with the row header visible gives
                // 5.
                if (m_arrDataSorce.Length != 0)
                {
                    //if row header is visible then need to add one extra column to store the row header data
                    m_iBindingColumns = (RowHeaderVisible == true ? m_arrDataSorce[0].Length + 1 : m_arrDataSorce[0].Length);
                }
                else
                {
                    m_iBindingColumns = Columns.Count + 1;
                }
                m_arrData = new object[GridRows + 1][];

                for (J = 0; J < GridRows + 1; J++)
                {
                    m_arrData[J] = new object[m_iBindingColumns];
                }
            }
            else
            {
                //Array size is (column count + 1), because start Index is 0
                m_arrData = new object[GridRows + 1][];
                for (J = 0; J < GridRows + 1; J++)
                {
                    m_arrData[J] = new object[Columns.Count + 1];
                }
            }

            // Per-column arrays have Columns.Count + 1 slots so slot 0 can hold the row header
            // when it is shown, and per-row arrays have GridRows + 1 slots to match m_arrData.
            m_arrColumnWidth = new int[Columns.Count + 1];
            m_arrIslnFrozenColumn = new bool[Columns.Count + 1];
            m_arrIsSuperVisibleColumns = new bool[Columns.Count + 1];
            m_arrIsHiddenColumns = new bool[Columns.Count + 1];
            m_arrIslnSortColumnList = new bool[Columns.Count + 1];
            m_arrSortedAscending = new int[Columns.Count + 1];

            m_arrRowWidth = new double[GridRows + 1];
            m_arrRowHeight = new double[GridRows + 1];
            m_arrFixedRowHeight = new double[GridRows + 1];
            m_arrColumnName = new string[Columns.Count + 1];
            m_arrDataPropertyName = new string[Columns.Count + 1];
            m_arrNodeRectangle = new object[GridRows + 1];
            m_arrCheckboxPosition = new object[GridRows + 1];


            // The row header takes slot 0. It counts as one frozen column and moves m_iGrColumns
            // past it, so the first real column lands at the next slot.
            if (RowHeaderVisible == true)
            {
                m_iFreezeColIndex++;
                m_iGrColumns++;  
                
                m_arrColumnWidth[0] = 30;
                m_arrIslnFrozenColumn[0] = true;
                m_arrIsSuperVisibleColumns[0] = false;
                m_arrIsHiddenColumns[0] = false;
                m_arrIslnSortColumnList[0] = false;
                // -1 is the same starting sort state that each column gets in the loop below.
                m_arrSortedAscending[0] = -1;
            }


            // The menu is rebuilt on every call, so earlier column items and any items added by
            // AddMoreMenu or AddMoreMenus are removed.
            m_mnuFreeze.Items.Clear();

            m_miFreezeRow.Header = "Freeze Row";
            // Tag 1 freezes, as the row-header menu sets it for a row that is not frozen.
            m_miFreezeRow.Tag = 1;
            m_miFreezeRow.Foreground = Brushes.Black;
            m_miFreezeRow.Click += new RoutedEventHandler(miFreezeRow_Click);
            m_mnuFreeze.Background = Brushes.White;
            m_mnuFreeze.Items.Add(m_miFreezeRow);

            m_miFreezeColumn.Header = "Freeze Column";
            m_miFreezeColumn.Tag = FreezeTYpe.Column;
            m_miFreezeColumn.Foreground = Brushes.Black;
            m_miFreezeColumn.Click += new RoutedEventHandler(miFreeze_Click);
            m_mnuFreeze.Background = Brushes.White;
            m_mnuFreeze.Items.Add(m_miFreezeColumn);

            // lstIndex and strHeader track the current run of columns under one group header while
            // the loop walks the columns.
            List<int> lstIndex = new List<int>();
            String strHeader = string.Empty;
            m_lstGroupHeaderIndex = new List<int[]>();
           
            // m_iGrColumns is the current column's slot in every per-column array and is stored
            // with each created control, so a control list entry can be mapped back to its column.
            foreach (GridColumnDetails col in Columns)
            {
                // A plain text column gets its control here. The test below is a separate if, so
                // every other column type goes through the else-if chain that follows.
                if (col.ColumnType == GridColumnType.TextBox)
                {
                    m_txtControl = new System.Windows.Controls.TextBox();
                    AddControl(m_txtControl);
                }

                if (col.ColumnType == GridColumnType.FTextBox)
                {
                    m_fTxtControl = new FTextBox();
                    m_fTxtControl.ShowMessage = true;
                    
                    // Integer, Numeric and Long map to the integer box type and Decimal maps to
                    // the decimal type. Any other data type keeps the control's default type.
                    if (col.DataType == ColumnDataType.Integer)
                    {
                        m_fTxtControl.TextBoxType = FControls.FTextBox.FTextBoxType.Integer;
                    }
                    if (col.DataType == ColumnDataType.Decimal)
                    {
                        m_fTxtControl.TextBoxType = FControls.FTextBox.FTextBoxType.Decimal;
                    }
                    if (col.DataType == ColumnDataType.Numeric)
                    {
                        m_fTxtControl.TextBoxType = FControls.FTextBox.FTextBoxType.Integer;
                    }
                    if (col.DataType == ColumnDataType.Long)
                    {
                        m_fTxtControl.TextBoxType = FControls.FTextBox.FTextBoxType.Integer;
                    }
                    else
                    {
                        m_fTxtControl.AcceptsReturn = true;
                    }

                    // A precision of 0 or less keeps the control's own default.
                    m_fTxtControl.DecimalPrecision = col.Precision > 0 ? col.Precision : m_fTxtControl.DecimalPrecision;
                    m_fTxtControl.AutoComplete = col.AutoComplete;

                    // Upper and Lower use the standard WPF casing, while Proper and Sentence use
                    // the control's own casing property. Any other value leaves both unset.
                    switch (col.CharacterCasing)
                    {
                        case FCharacterCasing.Upper:
                            m_fTxtControl.CharacterCasing = CharacterCasing.Upper;
                            break;
                        case FCharacterCasing.Lower:
                            m_fTxtControl.CharacterCasing = CharacterCasing.Lower;
                            break;
                        case FCharacterCasing.Proper:
                            m_fTxtControl.FCharacterCasing = FTextBox.FCharCasing.Proper;
                            break;
                        case FCharacterCasing.Sentence:
                            m_fTxtControl.FCharacterCasing = FTextBox.FCharCasing.sentence;
                            break;
                        default:
                            break;
                    }
                    if (col.DataType == ColumnDataType.Integer || col.DataType == ColumnDataType.Decimal || col.DataType == ColumnDataType.Numeric || col.DataType == ColumnDataType.Long)
                    {
                        // Limits apply only to numeric types, and only when at least one bound is
                        // non-zero. With Minimum 0 and Maximun 0 the control keeps its own limits,
                        // while 0 and 500 sets both.
                        if (col.Minimum != 0 || col.Maximun != 0)
                        {
                            m_fTxtControl.MinValue = col.Minimum;
                            m_fTxtControl.MaxValue = col.Maximun;
                        }
                    }
                    if (col.TextLength > 0)
                    {
                        m_fTxtControl.MaxLength = col.TextLength;
                    }
                    AddControl(m_fTxtControl);
                    // The control is registered with its column slot so the grid can find the
                    // editor for a cell later.
                    StoreFTextBoxControl objControl = new StoreFTextBoxControl();
                    objControl.iColIndex = m_iGrColumns;
                    objControl.objfTextBox = m_fTxtControl;

                    m_lstFTextBox.Add(objControl);
                }
                else if (col.ColumnType == GridColumnType.FPasswordBox)
                {
                    m_fPwdControl = new FPasswordBox();
                    AddControl(m_fPwdControl);
                    StoreFPasswordBoxControl objControl = new StoreFPasswordBoxControl();
                    objControl.iColIndex = m_iGrColumns;
                    objControl.objfPasswordBox = m_fPwdControl;

                    m_lstFPasswordBox.Add(objControl);

                }
                else if (col.ColumnType == GridColumnType.CheckBox)
                {
                    // Check state and cell positions are kept per row, in arrays sized for the
                    // current GridRows + 1 rows.
                    CheckBoxControl objLstcheckControl = new CheckBoxControl();
                    objLstcheckControl.arrControlPosition = new object[GridRows + 1];
                    objLstcheckControl.IsChecked = new bool[GridRows + 1];
                    objLstcheckControl.iColumnIndex = m_iGrColumns;

                    m_lstCheckboxStatus.Add(objLstcheckControl);

                    m_chkControl = new System.Windows.Controls.CheckBox();
                    AddControl(m_chkControl);
                }
                else if (col.ColumnType == GridColumnType.SpinControl)
                {
                    m_spinControl = new FSpinControl();
                    m_spinControl.Increment = col.Increment;
                    m_spinControl.Minimum = col.Minimum;
                    m_spinControl.Maximun = col.Maximun;
                    // The spin control is also kept on the column object itself.
                    col.CtrlColumn = m_spinControl;

                    AddControl(m_spinControl);
                }
                else if (col.ColumnType == GridColumnType.DocumentControl)
                {
                    FDocumentControl docControl = new FDocumentControl();
                    docControl.IsBody=true ;
                    docControl.IsMandatory = col.IsMandatory;
                    docControl.IsDocument = true;
                    // Maximun also serves as the maximum file size. Convert.ToInt32 throws
                    // OverflowException when the value is outside the int range.
                    docControl.MaxFileSize = Convert.ToInt32(col.Maximun);
                    StoreDOcumentControls objStore = new StoreDOcumentControls();
                    objStore.docControl = docControl;
                    objStore.iColindex = m_iGrColumns;

                    m_arrDocumentColumnList.Add(objStore);

                    AddControl(docControl);
                }
                else if (col.ColumnType == GridColumnType.Combobox)
                {
                    System.Windows.Controls.ComboBox cmb = new System.Windows.Controls.ComboBox();
                    // A bound ComboDataSource wins, and the fixed arrComboItems list is used only
                    // when no source is set.
                    if (col.ComboDataSource != null)
                    {
                        cmb.ItemsSource = col.ComboDataSource;
                        cmb.DisplayMemberPath = col.DisplayMember;
                        cmb.SelectedValuePath = col.ValueMember;
                    }

                    else if (col.arrComboItems.Count > 0)
                    {
                        for (int i = 0; i < col.arrComboItems.Count; i++) 
                        {
                            cmb.Items.Add(col.arrComboItems[i]);
                        }
                    }
                    cmb.SelectionChanged += new SelectionChangedEventHandler(cmb_SelectionChanged);
                    StoreComboColumns objStore = new StoreComboColumns();
                    objStore.cmb = cmb;
                    objStore.iColIndex = m_iGrColumns;

                    m_arrComboColumnList.Add(objStore);

                    AddControl(cmb);
                }
                else if (col.ColumnType == GridColumnType.OptionControl)
                {
                    FOptionControl optCtrl = new FOptionControl();
                    optCtrl.IsFGridColumn = true;
                    // Display and primary column names are set only when given, so otherwise the
                    // control keeps its defaults.
                    if (!string.IsNullOrEmpty(col.DisplayColumn))
                    {
                        optCtrl.DisplayColumn = col.DisplayColumn;
                    }
                    if (!string.IsNullOrEmpty(col.PrimaryColumn))
                    {
                        optCtrl.PrimaryColumn = col.PrimaryColumn;
                    }
                    optCtrl.IsFGridColumn = true;
                    optCtrl.OptionType = col.OptType;
                    //ENUM for In transaction
                    if (optCtrl.OptionType == OptionControlType.InTransaction)
                    {
                        // The master settings and the MasterEditing hookup apply only to
                        // InTransaction option controls.
                        optCtrl.MasterTypeId = col.MasterTypeId;

                        if (!string.IsNullOrEmpty(col.MasterName))
                        {
                            optCtrl.MasterName = col.MasterName;
                        }

                        optCtrl.IsBarCodeMode = col.IsBarcode;
                        optCtrl.CheckClosing = col.CheckClosing;
                        optCtrl.UseRestriction = col.UseRestriction;
                        optCtrl.AccTypes = col.AccountType;
                        optCtrl.IncludeGroups = col.IncludeGroups;

                        // UseAttribute is copied only when MasterTypeId is 2.
                        if (optCtrl.MasterTypeId == 2)
                        {
                            optCtrl.UseAttribute = col.UseAttributes;
                        }

                        // Edit requests from the control reach the grid's EditingMaster event
                        // through OptControl_MasterEditing.
                        optCtrl.MasterEditing += new FOptionControl.MasterEditEventHandler(OptControl_MasterEditing);
                    }
                    if (col.TableView != null)
                    {
                        optCtrl.TableView = col.TableView;
                    }
                    if (col.Filter != null)
                    {
                        optCtrl.Filter = col.Filter;
                    }
                    if (col.MandatoryFields != null)
                    {
                        optCtrl.MandatoryFields = col.MandatoryFields;
                    }
                    StoreOptionControls objStore = new StoreOptionControls();
                    objStore.optControl = optCtrl;
                    objStore.iColIndex = m_iGrColumns;
                    objStore.DisplayPropertyName = col.DisplayPropertyName;

                    m_arrOptionColumnList.Add(objStore);


                    AddControl(optCtrl);

                }
                else if (col.ColumnType == GridColumnType.Date)
                {
                    m_dtPicker = new FDateTimePicker();
                    // The picker's default CustomFormat is saved before any column format replaces
                    // it. Each date column overwrites m_strDefDateFormat with the value from its
                    // new picker.
                    m_strDefDateFormat = m_dtPicker.CustomFormat;
                    // A CalType left at its enum default keeps the picker's own calendar.
                    if (col.CalType != default(CalendarType))
                    {
                        m_dtPicker.CalType = col.CalType;
                    }

                    // Any non-empty DateFormat switches the picker to the custom format.
                    if (!string.IsNullOrEmpty(col.DateFormat))
                    {
                        m_dtPicker.DateFormat = enDateFormat.Custom;
                        m_dtPicker.CustomFormat = col.DateFormat;
                    }

                    m_dtPicker.BlankDate = true;
                    m_dtPicker.Date = 0;
                    // Only the column slot is recorded here, not the picker itself.
                    DateTimePickerData objDatePicker = new DateTimePickerData();
                    objDatePicker.iColIndex = m_iGrColumns;

                    m_arrDateTimePicker.Add(objDatePicker);

                    AddControl(m_dtPicker);
                }
                else if (col.ColumnType == GridColumnType.Time)
                {
                    m_tmPicker = new FTimePickerControl();
                    // As with dates, only the column slot is recorded, not the time picker.
                    TimePickerData objTimePicker = new TimePickerData();
                    objTimePicker.iColIndex = m_iGrColumns;

                    m_arrTimePicker.Add(objTimePicker);
                    AddControl(m_tmPicker);
                }
                else if (col.ColumnType == GridColumnType.ImageText)
                {
                    // Image-text columns record their slot and edit through a plain text box.
                    ImageText objImage = new ImageText();
                    objImage.iColIndex = m_iGrColumns;

                    m_arrImageColumnList.Add(objImage);

                    m_txtControl = new System.Windows.Controls.TextBox();
                    AddControl(m_txtControl);
                }
                else if (col.ColumnType == GridColumnType.Object)
                {
                    // Object columns get no editing control, so AddControl's row counter does not
                    // advance for them. They are forced to super-hidden and typed as Object.
                    col.SuperHidden = true;
                    col.DataType = ColumnDataType.Object;
                }

                // Consecutive columns that share a GroupHeader form one index array in
                // m_lstGroupHeaderIndex, and a new header closes the previous run. Example with
                // columns in slots 1 to 3: A and B under X with C under Y give [1,2] and [3]. A
                // column with no GroupHeader does not end a run, so X, none, X gives the single
                // group [1,3].
                if (!string.IsNullOrEmpty(col.GroupHeader))
                {
                    m_bGroupHeader = true;

                    if (strHeader != string.Empty && strHeader == col.GroupHeader)
                    {
                        lstIndex.Add(m_iGrColumns);
                    }
                    else
                    {
                            if (lstIndex != null && lstIndex.Count > 0)
                            {
                                m_lstGroupHeaderIndex.Add(lstIndex.ToArray());
                               
                            }

                        lstIndex = new List<int>();
                        lstIndex.Add(m_iGrColumns);
                        

                        strHeader = col.GroupHeader;
                    }
                }

                // When several columns set TreeStructure, the last one is used.
                if (col.TreeStructure)
                {
                    m_iTreeColumnIndex = m_iGrColumns;
                }

                // Hidden and super-hidden columns get no width. An unset width of 0 becomes 100,
                // both here and on the column object.
                if (col.SuperHidden || col.Hidden)
                {
                    m_arrColumnWidth[m_iGrColumns] = 0;
                }
                else if (col.Width == 0)
                {
                    m_arrColumnWidth[m_iGrColumns] = 100;
                    col.Width = 100;
                }
                else
                {
                    m_arrColumnWidth[m_iGrColumns] = Convert.ToInt32(col.Width);
                }

                // Because of the trailing || col.ShowTotal, any column with ShowTotal set turns
                // the totals grid on, whatever its data type.
                if ((col.DataType == ColumnDataType.Numeric || col.DataType == ColumnDataType.Decimal || col.DataType == ColumnDataType.Double) && col.ShowTotal || col.ShowTotal)
                {
                    m_bShowCalculateGrid = true;
                }

                // m_iFreezeColIndex counts the frozen columns, with the row header included when
                // it is shown.
                m_arrIslnFrozenColumn[m_iGrColumns] = col.Frozen;
                if (col.Frozen)
                {
                    m_iFreezeColIndex++;
                }

                // ColumnNames collects the header texts separated by commas, and the trailing
                // comma is cut after the loop.
                ColumnNames = ColumnNames + col.HeaderText + ",";

                // For an object list, a column with no DataPropertyname is marked "*".
                if (m_objDataSource != null)
                {
                    if (col.DataPropertyname != null)
                    {
                        m_arrDataPropertyName[m_iGrColumns] = col.DataPropertyname;
                    }
                    else
                    {
                        m_arrDataPropertyName[m_iGrColumns] = "*";
                    }
                }

                else if (m_arrDataSorce != null)
                {
                    // A negative ArrayIndex maps the column to its own position in the source row,
                    // one less when the row header takes slot 0. Example: slot 3 with the row
                    // header visible reads source index "2".
                    if (col.ArrayIndex < 0 || col.ArrayIndex.ToString() == string.Empty)
                    {
                        m_arrDataPropertyName[m_iGrColumns] = RowHeaderVisible == true ? (m_iGrColumns - 1).ToString() : m_iGrColumns.ToString();
                    }
                    else
                    {
                        m_arrDataPropertyName[m_iGrColumns] = col.ArrayIndex.ToString().Trim();
                    }
                }

                // With no bound source, DataPropertyname is still recorded when it is set.
                if (col.DataPropertyname != null && string.IsNullOrEmpty(m_arrDataPropertyName[m_iGrColumns]))
                {
                    m_arrDataPropertyName[m_iGrColumns] = col.DataPropertyname;
                }

                // An unnamed column gets a generated name that is written back to the column.
                // Example: "colQty" from DataPropertyname Qty, or "col4" from ArrayIndex 4 when no
                // property name is set.
                if (string.IsNullOrEmpty(col.Name))
                {
                    col.Name = "col" + (col.DataPropertyname == null || col.DataPropertyname == string.Empty ? col.ArrayIndex.ToString() : col.DataPropertyname);
                }
                
                m_arrColumnName[m_iGrColumns] = col.Name;

                m_arrIsSuperVisibleColumns[m_iGrColumns] = col.SuperHidden;
                // Each customizable column adds a checkable menu item that is checked while the
                // column is shown. One separator goes before the first of these items.
                if (col.Customizable) //Grid Customization
                {
                    if (!blnAdded)
                    {
                        m_mnuFreeze.Items.Add(new Separator());
                        blnAdded = true;
                    }
                    MenuItem miHidden = new MenuItem();
                    miHidden.Header = col.HeaderText;
                    miHidden.IsCheckable = true;
                    miHidden.IsChecked = !col.Hidden;
                    if (string.IsNullOrEmpty(col.Name))
                    {
                        miHidden.Name = col.HeaderText;
                    }
                    else
                    {
                        miHidden.Name = col.Name;
                    }
                    miHidden.Name = col.Name;
                    // Tag Hidden marks the item as a column visibility toggle for
                    // miHiddenColumn_Click.
                    miHidden.Tag = FreezeTYpe.Hidden;
                    miHidden.Foreground = Brushes.Black;
                    miHidden.Click += new RoutedEventHandler(miHiddenColumn_Click);
                    miHidden.Background = Brushes.White;
                    m_mnuFreeze.Items.Add(miHidden);
                }

                m_arrIsHiddenColumns[m_iGrColumns] = col.Hidden;
                m_arrIslnSortColumnList[m_iGrColumns] = col.Sort;
                m_arrSortedAscending[m_iGrColumns] = -1;

                // Advancing the slot here keeps every per-column array and the slots stored with
                // the controls in step.
                m_iGrColumns++;
            }
            if (lstIndex.Count > 0)
            {
                m_lstGroupHeaderIndex.Add(lstIndex.ToArray());
            }

            if (ColumnNames != string.Empty)
            {
                ColumnNames = ColumnNames.Substring(0, ColumnNames.Length - 1);
            }
            // The totals grid gets the same slot count, widths and hidden flags, so its cells line
            // up with the main grid's columns.
            grdCalculateTotal.GridColumns = m_iGrColumns;
            grdCalculateTotal.AllColWidth = m_arrColumnWidth;
            grdCalculateTotal.dColumnHeight = RowHeight;
            grdCalculateTotal.brGridLines = m_brGridlines;
            grdCalculateTotal.dHorizontalSize = m_dScrHorz;
            grdCalculateTotal.bRowHeader = RowHeaderVisible;
            grdCalculateTotal.blnSuperHidden = m_arrIsSuperVisibleColumns;
            grdCalculateTotal.blnHidden = m_arrIsHiddenColumns;
            // Slot 0 always gets a pair, even with the row header off. Slot J then takes its ID
            // from Columns[J - 1].Precision with a row header, or Columns[J].Precision without
            // one.
            grdCalculateTotal.dblStoreNumericValue = new Focus.Common.DataStructs.IdNamePair[m_iGrColumns];
            grdCalculateTotal.dblStoreNumericValue[0] = new IdNamePair();
            int iCol = 0;
            for (J = RowHeaderVisible == true ? 1 : 0; J < m_iGrColumns; J++)
            {
                grdCalculateTotal.dblStoreNumericValue[J] = new IdNamePair();
                grdCalculateTotal.dblStoreNumericValue[J].ID = Columns[iCol++].Precision;

            }
         
        }

        /// <summary>
        /// Forwards an option control's master-edit request to EditingMaster, using new arguments
        /// built from the same values. It does nothing when there are no subscribers or the Name is
        /// empty. The sender passed on is the option control, not the grid.
        /// </summary>
        void OptControl_MasterEditing(object sender, FControls.MasterEditEventArgs e)
        {
            if (this.EditingMaster != null&&e.Name!=string.Empty )
            {
                MasterEditEventArgs eArgs=new MasterEditEventArgs(e.MasterTypeId,e.MasterId,e.Name);
                this.EditingMaster(sender,eArgs);  
            }
        }

        void cmb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Adds a separator and one menu item with an icon. Because AddColumn clears the menu, call
        /// this after AddColumn. strResource is read as a relative or absolute URI and loaded into
        /// a BitmapImage, and each call adds its own separator.
        /// </summary>
        public void AddMoreMenu(string strMenu, string strResource)
        {
            m_mnuFreeze.Items.Add(new Separator());
            MenuItem miHidden = new MenuItem();
            Uri strUri = new Uri(strResource, UriKind.RelativeOrAbsolute);
            Image img = new Image();
            img.Source = new BitmapImage(strUri);
            miHidden.Icon = img;
            miHidden.Header = strMenu;
            miHidden.Tag = FreezeTYpe.MoreMenu;
            miHidden.Foreground = Brushes.Black;
            // These items share the click handler used by the column toggles, and only their Tag
            // of MoreMenu tells them apart.
            miHidden.Click += new RoutedEventHandler(miHiddenColumn_Click);
            miHidden.Background = Brushes.White;
            m_mnuFreeze.Items.Add(miHidden);
        }

        /// <summary>
        /// Adds one separator for the whole batch, then one text-only item for each string. An
        /// empty array still adds the separator. Call this after AddColumn, which clears the menu.
        /// </summary>
        public void AddMoreMenus(string[] strMenus)
        {
            m_mnuFreeze.Items.Add(new Separator());
            for (int i = 0; i < strMenus.Length; i++)
            {
                MenuItem miHidden = new MenuItem();
                miHidden.Header = strMenus[i];
                miHidden.Tag = FreezeTYpe.MoreMenu;
                miHidden.Foreground = Brushes.Black;
                miHidden.Click += new RoutedEventHandler(miHiddenColumn_Click);
                miHidden.Background = Brushes.White;
                m_mnuFreeze.Items.Add(miHidden);
            }
        }

        /// <summary>
        /// Add the gridcolumns to the grid dynamically.
        /// </summary>
        /// <param name="ColDetails">contains colums details</param>
        public void AddColumnToGrid(GridColumnDetails ColDetails)
        {

            // Parent is set before the column joins Columns. AddColumn has to run after the last
            // of these calls so its arrays are sized for every column.
            ColDetails.Parent = this ;
            Columns.Add(ColDetails);
        }

        #endregion

        #region ="Controls Methods"

        /// <summary>
        /// Adds controls to the grid column
        /// </summary>
        /// <param name="objControl">controls like textbox,password etc.,</param>
        public void AddControl(UIElement objControl)
        {
            // Each control gets its own MainGrid row, counted by m_iAddControl, in column 0, and
            // it starts hidden.
            Grid.SetRow(objControl, m_iAddControl);
            Grid.SetColumn(objControl, 0);
            this.MainGrid.Children.Add(objControl);
            objControl.Visibility = Visibility.Hidden;
            //Every column get controls, so that the index should incremented by 1
            m_iAddControl += 1;
        }

        #endregion

        #region ="Row methods"

        /// <summary>
        /// Inserts a row at the given index
        /// </summary>
        /// <param name="RowIndex">index where the row is inserted</param>
        /// <param name="objRow">object holding the row values</param>
        public void AddRowAt(int RowIndex, object objRow)
        {
            int J = 0;

            // The rebuild below is sized from GridRows as it stands after AddRowToGrid.
            AddRowToGrid();
            // Store old values to temp variable
            object[][] arrTempData = m_arrData;
            int iRowLength;

            // Redim m_arrData for new row
            m_arrData = new object[GridRows + 1][];

            // Rows are as wide as the bound source needs, or one slot per column plus one when
            // nothing was bound.
            if (m_iBindingColumns <= 0)
            {
                iRowLength = Columns.Count + 1;
            }
            else
            { iRowLength = m_iBindingColumns; }

            for (J = 0; J < GridRows + 1; J++)
            {
                m_arrData[J] = new object[iRowLength];
            }

            // Rows above RowIndex keep their positions.
            for (J = 0; J < RowIndex; J++)
            {
                // Only slots 0 to Columns.Count are copied, here and in the shift below.
                for (int Col = 0; Col <= Columns.Count; Col++)
                {
                    m_arrData[J][Col] = arrTempData[J][Col];
                }
            }

            // Adding new Values
            AddClassValues(objRow, RowIndex);

            // Old rows from RowIndex on move down by one. Example: inserting at 2 with GridRows 5
            // after the add copies old rows 2, 3 and 4 into rows 3, 4 and 5, leaving row 2 to the
            // values written above. Reading from arrTempData means no step can overwrite a row
            // still to be moved.
            for (; RowIndex < GridRows; RowIndex++)
            {
                for (int Col = 0; Col <= Columns.Count; Col++)
                {
                    if (arrTempData[RowIndex][Col] != null)
                        m_arrData[RowIndex + 1][Col] = arrTempData[RowIndex][Col];
                }
            }
        }

   
        /// <summary>
        /// Inserts a copy of a row directly below it. After the shift to 1-based, rows are copied
        /// from the bottom up, each from the row above, so every source row is read before it is
        /// overwritten. The loop writes row GridRows, so m_arrData must already hold that row.
        /// Example: DuplicateRows(2) with GridRows 6 copies row 5 to 6, 4 to 5 and 3 to 4, leaving
        /// rows 3 and 4 equal.
        /// </summary>
        public void DuplicateRows(int iRowIndex)
        {
            
                iRowIndex = iRowIndex + 1; //bcz we are counting the first row a 0...so taking plus 1..

                    AddRowToGrid();

                for (int i = GridRows; i > iRowIndex; i--)
                {
                    for (int Col = 0; Col <= Columns.Count; Col++)
                    {
                    // Option, combo and date values are copied through their copy constructors so
                    // the two rows don't share them. Any other value is assigned as is, so
                    // reference objects stay shared.
                    if (m_arrData[i - 1][Col] is OptionData)
                    {
                        m_arrData[i][Col] = new OptionData((FGrid.OptionData)m_arrData[i - 1][Col]);
                    }
                    else if (m_arrData[i - 1][Col] is ComboData)
                    {
                        m_arrData[i][Col] = new ComboData((FGrid.ComboData)m_arrData[i - 1][Col]);
                    }
                    else if (m_arrData[i - 1][Col] is DateTimePickerData)
                    {
                        m_arrData[i][Col] = new DateTimePickerData((FGrid.DateTimePickerData)m_arrData[i - 1][Col]);
                    }
                    else
                    {
                        m_arrData[i][Col] = m_arrData[i - 1][Col];
                    } 
                    }
                }
            }

        /// <summary>
        /// Does the same insertion as the single-object overload, but fills the new row from an
        /// array through Add2DValues.
        /// </summary>
        public void AddRowAt(int RowIndex, object[] objRow)
        {
            AddRowToGrid();
            // Store old values to temp variable
            object[][] arrTempData = m_arrData;

            int J=0;
            int iRowLength;

            // Redim m_arrData for new row
            m_arrData = new object[GridRows + 1][];

            if (m_iBindingColumns <= 0)
            {
                iRowLength = Columns.Count + 1;
            }
            else
            { iRowLength = m_iBindingColumns; }

            for (J = 0; J < GridRows + 1; J++)
            {
                m_arrData[J] = new object[iRowLength];
            }
            // Rows above RowIndex keep their positions.
            for (J = 0; J < RowIndex; J++)
            {
                for (int Col = 0; Col <= Columns.Count; Col++)
                {
                    m_arrData[J][Col] = arrTempData[J][Col];
                }
            }
            // Adding new Values
            Add2DValues(objRow, RowIndex);

            for (; RowIndex < GridRows; RowIndex++)
            {
                for (int Col = 0; Col <= Columns.Count; Col++)
                {
                    if (arrTempData[RowIndex][Col] != null)
                        m_arrData[RowIndex + 1][Col] = arrTempData[RowIndex][Col];
                }
            }
        }

        /// <summary>
        /// Grows the grid by one row only when a non-empty array source is bound, then repaints.
        /// </summary>
        public void AddRow(object[] objRow)
        {
            if (m_arrDataSorce != null)
            {
                if (m_arrDataSorce.Length != 0)
                {
                    AddRowToGrid();
                }
            }
           
            this.InvalidateVisual();
        }

        /// <summary>
        /// Writes the object into the row after the last edited one.
        /// </summary>
        public void AddRow(object objRow)
        {
            int Row = GetLastEditRowIndex();

            // A row is added when the last edited row is above 0 and at or past GridRows, or when
            // m_arrData holds no rows. Example: last edited row 3 with GridRows 3 calls
            // AddRowToGrid and then fills row 4. Last edited row 1 with GridRows 5 adds nothing
            // and fills row 2.
            if (Row > 0 && Row >= GridRows)
            {
                AddRowToGrid();
            }
            else
            {
                if (m_arrData.Length == 0)
                {
                    AddRowToGrid();
                }
            }

            // This also makes sure at least one row exists before the write.
            if (GridRows <= 0)
            {
                AddRowToGrid();
            }

            AddClassValues(objRow, Row + 1);
            this.InvalidateVisual();
        }

        /// <summary>
        /// Deletes the row in grid
        /// </summary>
        /// <param name="RowIndex">row index to delete</param>
        public void DeleteRow(int RowIndex)
        {
            // Caller indexes are 0-based while DeleteGridRow takes the 1-based row, so row 0 is
            // passed as 1.
            DeleteGridRow(RowIndex + 1);
            this.InvalidateVisual();
        }

        /// <summary>
        /// Deletes each index in the array's order, each shifted to 1-based, and repaints once at
        /// the end.
        /// </summary>
        public void DeleteRow(int[] RowIndex)
        {
            for (int i = 0; i < RowIndex.Length; i++)
            {
                DeleteGridRow(RowIndex[i] + 1);
            }
            this.InvalidateVisual();
        }

        #endregion

        #endregion
    }

    #endregion

}

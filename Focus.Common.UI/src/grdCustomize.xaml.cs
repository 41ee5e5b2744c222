using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Controls;
using Focus.Common.DataStructs;
using Focus.RD.DataStructs;

namespace Focus.Common.UI
{
    /// <summary>
    /// Interaction logic for grdCustomize.xaml
    /// </summary>
    public partial class grdCustomize : Grid
    {
        #region Fields
        private int m_iFieldId;
        private int m_iSubParentId;
        private ReportColumn[] m_arrColumns;
        #endregion Fields

        /// <summary>
        /// Initializes a new instance of the <see cref="grdCustomize"/> class.
        /// </summary>
        public grdCustomize()
        {
            InitializeComponent();

            //Column function
            cmbFunctions.Items.Clear();
            cmbFunctions.SelectedValuePath = "ID";
            cmbFunctions.DisplayMemberPath = "Name";
            // Setting SelectedIndex below raises the SelectionChanged handlers. These run before
            // any host has subscribed to ColumnPropertyChanged.
            cmbFunctions.ItemsSource = (default(AggregateFunction)).GetEnumMembers(true);
            if (cmbFunctions.Items.Count > 0)
                cmbFunctions.SelectedIndex = 0;

            // Display formats
            cmbDateFormat.Items.Clear();
            cmbDateFormat.SelectedValuePath = "ID";
            cmbDateFormat.DisplayMemberPath = "Name";
            // Selecting index 0 here runs DateFormatting. That builds a preview and calls GetMisc,
            // so the controls it reads must already exist, which InitializeComponent ensures.
            cmbDateFormat.ItemsSource = (default(StandardDataFormat)).GetEnumMembers(true);
            if (cmbDateFormat.Items.Count > 0)
                cmbDateFormat.SelectedIndex = 0;
                        
            //Data Type
            cmbDataType.Items.Clear();
            cmbDataType.SelectedValuePath = "ID";
            cmbDataType.DisplayMemberPath = "Name";
            // SetColumnProperties later replaces this source with one built from the column's data
            // type.
            cmbDataType.ItemsSource = (default(MasterDataType)).GetEnumMembers(true);
            if (cmbDataType.Items.Count > 0)
                cmbDataType.SelectedIndex = 0;            
        }

        #region Properties
        /// <summary>
        /// Gets or sets the column.
        /// </summary>
        /// <value>The column.</value>
        public _Column Column
        {
            get { return GetColumnProperties(); }
            set { SetColumnProperties(value); }
        }

        /// <summary>
        /// Gets or sets the columns.
        /// </summary>
        /// <value>The columns.</value>
        public ReportColumn[] Columns
        {
            get { return m_arrColumns; }
            set { m_arrColumns = value; }
        }
        #endregion Properties

        #region Private functions
        /// <summary>
        /// Gets the variables.
        /// </summary>
        /// <param name="arrNumericColumns">The arr numeric columns.</param>
        /// <returns></returns>
        private FormulaVariables[] get_variables(ref List<IdNamePair> arrNumericColumns)
        {
            var dataOffset = 0;
            var repOffset = 0;
            var id = String.Empty;
            List<FormulaVariables> variables = null;

            variables = new List<FormulaVariables>();
            // m_arrColumns must be set through Columns before this runs.
            for (dataOffset = 0; dataOffset < m_arrColumns.Length; dataOffset++)
            {
                if (m_arrColumns[dataOffset] == null) continue;
                if (m_arrColumns[dataOffset].Hidden) continue;
                
                // Once a column with FieldId -3 has been seen, repOffset stays 1 for that column
                // and every later one. It is never reset.
                if (m_arrColumns[dataOffset].FieldId == -3)
                    repOffset = 1;                                                
                id = m_arrColumns[dataOffset].Name;
                if (!string.IsNullOrEmpty(m_arrColumns[dataOffset].GroupName))
                    id += String.Format(" [{0}]", m_arrColumns[dataOffset].GroupName);
                
                // The abbreviation is 1-based and the field order is 0-based. Both use the array
                // index, so skipped hidden or null columns leave gaps. Example: with columns [A,
                // X(FieldId -3), B], A is c1 with order 0, X is c3 with order 2, and B is c4 with
                // order 3.
                variables.Add(getformulaobject(id, String.Format("c{0}", dataOffset + repOffset + 1),
                    dataOffset + repOffset));                
            }

            // Transaction variables come after the column variables, so the column entries keep
            // the first positions.
            variables.AddRange(RDCommon.tranVariables);

            return variables.ToArray();
        }

        /// <summary>
        /// Getformulaobjects the specified s name.
        /// </summary>
        /// <param name="sName">Name of the s.</param>
        /// <param name="sAbbr">The s abbr.</param>
        /// <param name="iFieldOrder">The i field order.</param>
        /// <returns></returns>
        private FormulaVariables getformulaobject(string sName, string sAbbr, Int32 iFieldOrder)
        {
            return new FormulaVariables()
                   { FieldAbbr = sAbbr, 
                     FieldName = sName, 
                     FieldOrder = iFieldOrder, 
                     Body = false, 
                     Category = 0
                   };
        }        

        /// <summary>
        /// Sets the column properties.
        /// </summary>
        /// <param name="objColumns">The obj columns.</param>
        private void SetColumnProperties(_Column objColumns)
        {
            List<IdNamePair> lstColumns = null;

            if (objColumns != null)
            {
                txtAliasName.Text = objColumns.AliasName;
                // Tag keeps the real column name so GetColumnProperties can return it even when
                // the alias is edited.
                txtAliasName.Tag = objColumns.ColumnName;
                
                // The width is converted to Int32 for display, so a fractional width is rounded
                // before it is shown.
                txtColumnWidth.Text = Convert.ToString(Convert.ToInt32(objColumns.ColumnWidth));
                txtGroupName.Text = objColumns.GroupName;
                txtColumnTitle.Text = objColumns.ColumnName;                
                
                txtColumnToolTip.Text = objColumns.ColumnToolTip;
                txtSQLFunction.Text = objColumns.SQLFunction;
                txtFormat.Text = objColumns.Format;
                
                SetAlignment(objColumns.ColumnAlignment);
                // SetMisc sets cmbDateFormat.SelectedIndex. That runs DateFormatting, which
                // reports a Miscellaneous change to the host while the panel is still loading.
                SetMisc(objColumns.Miscelleneous);
                
                m_iFieldId = objColumns.FieldId;
                m_iSubParentId = objColumns.SubParentId;
                
                cmbDataType.ItemsSource = RDCommon.SetDataTypeSource(objColumns.DataTypeId);
                // Setting SelectedValue raises cmbDataType_SelectionChanged. That handler resets
                // panel visibility and notifies the host of a DataType change, so the visibility
                // settings below must come after this line to win.
                cmbDataType.SelectedValue = Convert.ToInt32(objColumns.DataTypeId);            
                // FieldId -2 marks a skip-column row. The block further down uses it to show the
                // numeric panel, formula and link field whatever the data type.
                bool bIsSkipColumnRow = (m_iFieldId == -2);

                //Decimal Precision
                grdNumeric.Visibility = Visibility.Collapsed;

                //Date Format
                grdDateFormat.Visibility = Visibility.Hidden;

                cmbLinkField.Visibility = Visibility.Collapsed;
                lblLinkFiledName.Visibility = Visibility.Collapsed;
                cmbLinkField.Visibility = Visibility.Collapsed;
                lblLinkFiledName.Visibility = Visibility.Collapsed;
                objFormula.Visibility = Visibility.Collapsed;
                objFormula.Text = String.Empty;
                objFormula.IsForceEvaluation = false;
                lblFormula.Visibility = Visibility.Collapsed;
                chkDatabaseField.Visibility = Visibility.Collapsed;

                // The default data type is treated like a text type here, so no numeric panel is
                // shown.
                if ((objColumns.DataTypeId == MasterDataType.Date) ||
                    (objColumns.DataTypeId == MasterDataType.DateTime) ||
                    (objColumns.DataTypeId == default(MasterDataType)) ||
                    ((objColumns.DataTypeId == MasterDataType.Varchar)))
                {
                    // Row 1 holds the numeric panel. A height of 0 hides it even if grdNumeric
                    // itself stays visible.
                    grdProperties.RowDefinitions[1].Height
                        = new GridLength(0);

                    if ((objColumns.DataTypeId == MasterDataType.Date) ||
                        (objColumns.DataTypeId == MasterDataType.DateTime))
                    {
                        grdDateFormat.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    grdProperties.RowDefinitions[1].Height
                        = new GridLength(120);

                    grdNumeric.Visibility = Visibility.Visible;

                    if (objColumns.ColumnFunction != null)
                        cmbFunctions.SelectedIndex = (byte)objColumns.ColumnFunction.Function;
                }

                if (bIsSkipColumnRow)
                {
                    // For FieldId -2 this overrides the height set by the data-type branch above,
                    // because it runs after it.
                    grdProperties.RowDefinitions[1].Height
                       = new GridLength(130);

                    grdNumeric.Visibility = Visibility.Visible;

                    if (objColumns.ColumnFunction != null)
                        cmbFunctions.SelectedIndex = (byte)objColumns.ColumnFunction.Function;

                    objFormula.Visibility = Visibility.Visible;
                    lblFormula.Visibility = Visibility.Visible;
                    chkDatabaseField.Visibility = Visibility.Visible;

                    lstColumns = new List<IdNamePair>();
                    // The list passed in is not filled here, so the link-field combo is bound to
                    // an empty list.
                    objFormula.VariablesList = get_variables(ref lstColumns);
                    cmbLinkField.ItemsSource = lstColumns;
                    cmbLinkField.DisplayMemberPath = "Name";
                    cmbLinkField.SelectedValuePath = "ID";
                                        
                    if (objColumns.ColumnFunction != null)
                    {
                        switch (objColumns.ColumnFunction.FunctionType)
                        {
                            case _FunctionType.FormulalForColumn:
                                // For a FormulalForColumn column, Formula holds the formula text
                                // shown in the formula control.
                                objFormula.Text = objColumns.Formula;
                                break;
                            case _FunctionType.DynamicColumn:
                                cmbFunctions.SelectedIndex = (byte)objColumns.ColumnFunction.Function;
                                if (!String.IsNullOrEmpty(objColumns.Formula))
                                    cmbLinkField.SelectedValue = Convert.ToInt32(objColumns.Formula);
                                break;
                            default:
                                cmbFunctions.SelectedIndex = (byte)objColumns.ColumnFunction.Function;
                                break;
                        }
                    }
                    else
                        objFormula.Text = objColumns.Formula;
                }
            }
        }

        /// <summary>
        /// Gets the column properties.
        /// </summary>
        /// <returns></returns>
        private _Column GetColumnProperties()
        {
            _Column objColumns = new _Column();

            objColumns.AliasName = txtAliasName.Text;
            // The column name round-trips through the alias box's Tag, which is set in
            // SetColumnProperties.
            objColumns.ColumnName = Convert.ToString(txtAliasName.Tag);
            objColumns.GroupName = txtGroupName.Text;
            objColumns.ColumnWidth =
                (txtColumnWidth.Text == "") ? 0 : Convert.ToDouble(txtColumnWidth.Text);
            objColumns.ColumnToolTip = txtColumnToolTip.Text;
            objColumns.Format = txtFormat.Text;
            objColumns.Miscelleneous = GetMisc();
            objColumns.ColumnAlignment = GetAlignment();
            objColumns.FieldId = m_iFieldId;
            objColumns.SubParentId = m_iSubParentId;
            objColumns.ColumnFunction = new _ColumnFunction();
            // cmbFunctions and cmbDataType must have a selected IdNamePair, or the cast yields
            // null and dereferencing it throws.
            objColumns.ColumnFunction.Function = (AggregateFunction)(cmbFunctions.SelectedItem as IdNamePair).ID;

            // With neither a link field nor formula text, FunctionType stays Function and Formula
            // stays unset.
            objColumns.ColumnFunction.FunctionType = _FunctionType.Function;
            // A selected link field takes precedence over any formula text. The column is then
            // saved as DynamicColumn with the link ID in Formula.
            if ((cmbLinkField.SelectedItem != null))
            {
                //Dynamic Column
                objColumns.Formula = (cmbLinkField.SelectedItem as IdNamePair).ID.ToString();
                objColumns.ColumnFunction.FunctionType = _FunctionType.DynamicColumn;
            }
            else if (!string.IsNullOrEmpty(objFormula.Text))
            {
                objColumns.Formula = objFormula.Text;
                objColumns.ColumnFunction.FunctionType = _FunctionType.FormulalForColumn;
            }
            objColumns.DataTypeId = (MasterDataType)(cmbDataType.SelectedItem as IdNamePair).ID;
                        
            return objColumns;
        }

        /// <summary>
        /// Sets the misc.
        /// </summary>
        /// <param name="iValue">The i value.</param>
        private void SetMisc(int iValue)
        {
            //Separator - Bits 31,30,29,28,27,26,25,24
            ftxtSeparator.Text = RDCommon.GetDateSeparator(iValue);

            //Date Format - Bits 23,22,21,20
            int iDateFormatIndex = (iValue & Convert.ToInt32((Math.Pow(16, 6) - 1))) >> 20;
            // Only bits 0-19 stay after this mask (16^5 - 1 = 0xFFFFF), so the flag reads below
            // never see the separator or date format bits. Bits 4 and 0 are not read.
            iValue = iValue & Convert.ToInt32(Math.Pow(16, 5) - 1);
            
            //Divide By 1000 - Bit 11

            chkDivideBy1000.IsChecked = (((iValue >> 11) & 1) == 1);

            //Prefix Pass Under Pass - Bit 10
            chkPrefixPUPC.IsChecked = (((iValue >> 10) & 1) == 1);

            //Use DB value - Bit 9
            chkDatabaseField.IsChecked = (((iValue >> 9) & 1) == 1);
    
            //Reverse Sign - Bit 8

            chkReverseSign.IsChecked = (((iValue >> 8) & 1) == 1);

            //Don't Show Total - Bit 7

            chkDontShowTotal.IsChecked = (((iValue >> 7) & 1) == 1);

            //Thousand Separator - Bit 6

            chkInsertCommas.IsChecked = (((iValue >> 6) & 1) == 1);

            //Wrap Text - Bit 5

            chkScrollTextToNextLine.IsChecked = (((iValue >> 5) & 1) == 1);

            //Print Under - Bit 3

            chkPrintUnderColumn.IsChecked = (((iValue >> 3) & 1) == 1);

            //Mandatory Column - Bit 2

            chkMandatoryColumn.IsChecked = (((iValue >> 2) & 1) == 1);

            //Hide Column - Bit 1

            chkHideColumn.IsChecked = (((iValue >> 1) & 1) == 1);

            // The date format is selected after the flags so the value reported to the host
            // carries this column's flags.
            cmbDateFormat.SelectedIndex = iDateFormatIndex;
        }

        /// <summary>
        /// Sets the alignment.
        /// </summary>
        /// <param name="iValue">The i value.</param>
        private void SetAlignment(int iValue)
        {
            //Horizontal Alignment - Bits 4,3
            cmbHAlignment.SelectedIndex = (iValue >> 3) & 3;
                        
            //Sign - Bits 6,5
            cmbSign.SelectedIndex = (iValue >> 5) & 3;

            //Rowspan - Bits 9,8,7
            txtRowSpan.Text = ((iValue >> 7) & 7).ToString();
            
            //Decimals - Bits 2,1,0
            txtDecimalInCol.Text = (iValue & 7).ToString();                        
        }

        /// <summary>
        /// Gets the misc.
        /// </summary>
        /// <returns></returns>
        private int GetMisc()
        {
            int iMisc = 0;
            int iSeparator = 0;
            int iDateFormat = 0;

            //Separator - Bits 31,30,29,28, 27,26,25,24
            if (ftxtSeparator.Text.Length > 0)
                iSeparator = Convert.ToInt32(ftxtSeparator.Text[0]);
            
            //Date format - Bits 23,22,21,20
            iDateFormat = (cmbDateFormat.SelectedItem as IdNamePair).ID; ;

            // Layout: separator character code in bits 24-31, date format ID in bits 20-23, flags
            // in bits 1-3 and 5-11. Bits 4 and 0 are always 0. Example: separator '/' (47) and
            // format ID 2 with only Hide Column checked gives 47<<24 | 2<<20 | 1<<1 = 790626306. A
            // date format ID above 15 would run into the separator bits.
            iMisc = (iSeparator << 24 | iDateFormat << 20 |

                   //Divide By 1000 - Bit 11
                   ((chkDivideBy1000.IsChecked ?? false) ? 1 : 0) << 11 |

                   //Prefix Pass Under Pass - Bit 10
                   ((chkPrefixPUPC.IsChecked ?? false) 
                   && (chkPrintUnderColumn.IsChecked ?? false) ? 1 : 0) << 10 |

                   //Use DB value - Bit 9
                   ((chkDatabaseField.IsChecked ?? false) ? 1 : 0) << 9 |

                   //Reverse Sign - Bit 8
                   ((chkReverseSign.IsChecked ?? false) ? 1 : 0) << 8 |

                   //Don't Show Total - Bit 7
                   ((chkDontShowTotal.IsChecked ?? false) ? 1 : 0) << 7 |

                   //Thousand Separator - Bit 6
                   ((chkInsertCommas.IsChecked ?? false) ? 1 : 0) << 6 |

                   //Wrap Text - Bit 5
                   ((chkScrollTextToNextLine.IsChecked ?? false) ? 1 : 0) << 5 | 0 |

                   //Print Under - Bit 3
                   ((chkPrintUnderColumn.IsChecked ?? false) ? 1 : 0) << 3 |

                   //Mandatory Column - Bit 2
                   ((chkMandatoryColumn.IsChecked ?? false) ? 1 : 0) << 2 |

                   //Hide Column - Bit 1
                   ((chkHideColumn.IsChecked ?? false) ? 1 : 0) << 1);


            return iMisc;
        }

        /// <summary>
        /// Gets the alignment.
        /// </summary>
        /// <returns></returns>
        private int GetAlignment()
        {
            // Changing SelectedIndex here raises cmbHAlignment_SelectionChanged, which calls this
            // method again. By then the index is 0, so the repeat does not recurse.
            cmbHAlignment.SelectedIndex = (cmbHAlignment.SelectedIndex == -1) ? 0 : cmbHAlignment.SelectedIndex;

            // Layout: row span in bits 7-9, sign index in bits 5-6, alignment index in bits 3-4,
            // decimals in bits 0-2. Example: row span 1, Brackets (1), Right (2), 2 decimals gives
            // 128 + 32 + 16 + 2 = 178. Decimals must be 0-7 and row span 0-7 to stay inside their
            // fields. The decimals text must parse as an integer.
            return (Convert.ToInt32(txtRowSpan.Value) << 7 |
                    cmbSign.SelectedIndex << 5 |
                    cmbHAlignment.SelectedIndex << 3 |
                    Convert.ToInt32(txtDecimalInCol.Text));
        }
        #endregion Private functions

        #region Events
        /// <summary>
        /// The column property changed this is to notify the parent
        /// </summary>
        public event ColumnPropertyChangedHandler ColumnPropertyChanged;

        /// <summary>
        /// Fires an event (and notifies parent) when data is made valid in the UI.
        /// </summary>
        public void OnColumnPropertyChanged(ColumnPropertyData e)
        {
            // With no subscriber, nothing happens. Changes raised during construction, before the
            // host subscribes, are lost.
            if (ColumnPropertyChanged != null)
                ColumnPropertyChanged(this, e);
        }

        /// <summary>
        /// Handles the LostFocus event of the txtAliasName control.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void txtAliasName_LostFocus(object sender, RoutedEventArgs e)
        {
            OnColumnPropertyChanged(new ColumnPropertyData(txtAliasName.Text, ColumnPropertyType.AliasName));
        }

        /// <summary>
        /// Handles the LostFocus event of the txtGroupName control.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void txtGroupName_LostFocus(Object sender, RoutedEventArgs e)
        {
            OnColumnPropertyChanged(new ColumnPropertyData(txtGroupName.Text, ColumnPropertyType.GroupName));
        }

        /// <summary>
        /// Handles the LostFocus event of the txtColumnWidth control.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void txtColumnWidth_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(txtColumnWidth.Text))
            {
                // Only positive widths are reported. The text must parse as a number, and 0 or
                // negative values are dropped silently.
                if (Convert.ToDouble(txtColumnWidth.Text) > 0)
                    OnColumnPropertyChanged(new ColumnPropertyData(txtColumnWidth.Text, ColumnPropertyType.Width));
            }
        }

        /// <summary>
        /// Handles the LostFocus event of the txtDecimalInCol control.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void txtDecimalInCol_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(txtDecimalInCol.Text))
            {
                // Decimal changes are sent as the whole packed alignment value, not as a separate
                // property.
                if (Convert.ToInt32(txtDecimalInCol.Text) >= 0)
                    OnColumnPropertyChanged(new ColumnPropertyData(GetAlignment(), ColumnPropertyType.Alignment));
            }
        }

        /// <summary>
        /// Handles the SelectionChanged event of the cmbHAlignment control.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs"/> instance containing the event data.</param>
        private void cmbHAlignment_SelectionChanged(Object sender, SelectionChangedEventArgs e)
        {
            OnColumnPropertyChanged(new ColumnPropertyData(GetAlignment(), ColumnPropertyType.Alignment));
        }

        /// <summary>
        /// Handles the SelectionChanged event of the cmbSign control.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs"/> instance containing the event data.</param>
        private void cmbSign_SelectionChanged(Object sender, SelectionChangedEventArgs e)
        {
            OnColumnPropertyChanged(new ColumnPropertyData(GetAlignment(), ColumnPropertyType.Alignment));
        }

        /// <summary>
        /// Handles the LostFocus event of the txtRowSpan control.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void txtRowSpan_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(txtRowSpan.Text))
            {
                // A row span of 0 or less is not reported.
                if (Convert.ToInt32(txtRowSpan.Text) > 0)
                    OnColumnPropertyChanged(new ColumnPropertyData(GetAlignment(), ColumnPropertyType.Alignment));
            }
        }
        
        /// <summary>
        /// Handles the SelectionChanged event of the cmbDataType control.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs"/> instance containing the event data.</param>
        private void cmbDataType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            grdNumeric.Visibility = Visibility.Collapsed;
            grdDateFormat.Visibility = Visibility.Collapsed;
            lblRowSpan.Visibility = Visibility.Collapsed;
            txtRowSpan.Visibility = Visibility.Collapsed;
            // Every selection first restores this default state, so each branch below only has to
            // turn on what it needs.
            chkPrefixPUPC.Visibility = Visibility.Visible;

            if ((cmbDataType.SelectedItem != null))
            {
                MasterDataType iSelectedDataType =
                    (MasterDataType)Convert.ToInt32((cmbDataType.SelectedItem as IdNamePair).ID);

                // A skip-column row (FieldId -2) gets the numeric panel for every type except
                // Date. Integer, Double and Money always get it.
                if ((m_iFieldId == -2 &&
                     iSelectedDataType != MasterDataType.Date) ||
                    (iSelectedDataType == MasterDataType.Integer) ||
                    (iSelectedDataType == MasterDataType.Double) ||
                    (iSelectedDataType == MasterDataType.Money))
                {
                    grdProperties.RowDefinitions[1].Height
                        = new GridLength(130);

                    //Decimal Precision
                    grdNumeric.Visibility = Visibility.Visible;

                    txtDecimalInCol.IsEnabled = true;

                    // Integer and Double keep the numeric panel but disable decimals. Money keeps
                    // decimals editable.
                    if ((iSelectedDataType == MasterDataType.Integer) ||
                        (iSelectedDataType == MasterDataType.Double))
                    {
                        txtDecimalInCol.IsEnabled = false;
                    }
                }
                else if (iSelectedDataType == MasterDataType.Date)
                {
                    grdProperties.RowDefinitions[1].Height
                        = new GridLength(0);

                    //Date format
                    grdDateFormat.Visibility = Visibility.Visible;
                }
                else if (iSelectedDataType == MasterDataType.Varchar)
                {
                    lblRowSpan.Visibility = Visibility.Visible;
                    txtRowSpan.Visibility = Visibility.Visible;
                    chkPrefixPUPC.Visibility = Visibility.Collapsed;
                }
                // The host is notified only when an item is selected. A cleared selection just
                // hides the panels.
                OnColumnPropertyChanged(new ColumnPropertyData(iSelectedDataType,
                                                               ColumnPropertyType.DataType));
            }
        }

        /// <summary>
        /// Handles the LostFocus event of the ftxtSeparator control.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ftxtSeparator_LostFocus(object sender, RoutedEventArgs e)
        {
            DateFormatting();
        }

        /// <summary>
        /// Handles the SelectionChanged event of the cmbDateFormat control.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs"/> instance containing the event data.</param>
        private void cmbDateFormat_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DateFormatting();
        }

        /// <summary>
        /// Handles the Click event of the chkMisc control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void chkMisc_Click(object sender, RoutedEventArgs e)
        {
            // All checkboxes share this handler and send the full packed value rather than a
            // single flag.
            OnColumnPropertyChanged(new ColumnPropertyData(GetMisc(), ColumnPropertyType.Miscellaneous));
        }

        /// <summary>
        /// Handles the SelectionChanged event of the cmbFunctions control.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs"/> instance containing the event data.</param>
        private void cmbFunctions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if ((cmbFunctions.SelectedItem != null))
                OnColumnPropertyChanged(new ColumnPropertyData((AggregateFunction)(cmbFunctions.SelectedItem as IdNamePair).ID,
                                                               ColumnPropertyType.Function));
        }

        /// <summary>
        /// Handles the SelectionChanged event of the cmbLinkField control.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs"/> instance containing the event data.</param>
        private void cmbLinkField_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if ((cmbLinkField.SelectedItem != null))
                OnColumnPropertyChanged(new ColumnPropertyData((cmbLinkField.SelectedItem as IdNamePair).ID,//ID
                    ColumnPropertyType.Formula));
        }

        /// <summary>
        /// Handles the LostFocus event of the objFormula control.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void objFormula_LostFocus(object sender, RoutedEventArgs e)
        {
            OnColumnPropertyChanged(new ColumnPropertyData(objFormula.Text, ColumnPropertyType.Formula));
        }

        /// <summary>
        /// Handles the Click event of the btnDeleteColumn control.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void btnDeleteColumn_Click(object sender, RoutedEventArgs e)
        {
            // Deleted, FontChanged and ColumnFilter carry no value. The host acts on the property
            // type alone.
            OnColumnPropertyChanged(new ColumnPropertyData(null, ColumnPropertyType.Deleted));
        }

        /// <summary>
        /// Handles the Click event of the btnFont control.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void btnFont_Click(object sender, RoutedEventArgs e)
        {
            OnColumnPropertyChanged(new ColumnPropertyData(null, ColumnPropertyType.FontChanged));
        }

        /// <summary>
        /// Handles the Click event of the btnColumnFilter control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void btnColumnFilter_Click(Object sender, RoutedEventArgs e)
        {
            OnColumnPropertyChanged(new ColumnPropertyData(null, ColumnPropertyType.ColumnFilter));
        }

        /// <summary>
        /// Handles the LostFocus event of the txtColumnToolTip control.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void txtColumnToolTip_LostFocus(object sender, RoutedEventArgs e)
        {
            OnColumnPropertyChanged(new ColumnPropertyData(txtColumnToolTip.Text, ColumnPropertyType.ToolTip));
        }

        /// <summary>
        /// Handles the LostFocus event of the txtSQLFunction control.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void txtSQLFunction_LostFocus(object sender, RoutedEventArgs e)
        {
            OnColumnPropertyChanged(new ColumnPropertyData(txtSQLFunction.Text, ColumnPropertyType.SQLFunction));
        }

        /// <summary>
        /// Handles the LostFocus event of the txtFormat control.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void txtFormat_LostFocus(object sender, RoutedEventArgs e)
        {
            OnColumnPropertyChanged(new ColumnPropertyData(txtFormat.Text, ColumnPropertyType.Format));
        }
        #endregion Events

        /// <summary>
        /// Dates the formatting.
        /// </summary>
        private void DateFormatting()
        {
            RDConversion objRDConversion = null;

            objRDConversion = new RDConversion(GeneralCommon.CalType);
            // SelectedValue is the format's ID because SelectedValuePath is "ID". With no
            // selection this converts to 0.
            StandardDataFormat iStandardFormat = (StandardDataFormat)Convert.ToInt32(cmbDateFormat.SelectedValue);

            // The preview shows today's date in the current calendar type, using the chosen format
            // and separator.
            txtDate.Text = objRDConversion.SetDateFormat(iStandardFormat,
                           new Date().GetToday(GeneralCommon.CalType).Value,
                           ftxtSeparator.Text, 0, 0);

            // Date format and separator live in the Miscellaneous bit field, so any edit to them
            // re-sends the whole packed value.
            OnColumnPropertyChanged(new ColumnPropertyData(GetMisc(), ColumnPropertyType.Miscellaneous));
        }

        /// <summary>
        /// Loads the filter control.
        /// </summary>
        private void LoadFilterControl()
        {
            grdDashColumn.RowDefinitions.Clear();
            grdDashColumn.RowDefinitions.Add(new RowDefinition());
        }
    }
}

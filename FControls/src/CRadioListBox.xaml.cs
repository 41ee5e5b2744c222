using System;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Data;
using System.Reflection;

namespace FControls
{
    /// <summary>
    /// Interaction logic for CRadioListBox.xaml
    /// </summary>
    /// <example>
    /// Add Control Namespace
    /// <code lang="XAML" in="FControls;component/TimePickerControl/CRadioListBox.xaml"></code>
    /// Use the control.
    /// <code lang="XAML" number="101-102" title="Usage">
    /// &lt;fis:CRadioListBox ItemsSource="{Binding SCursor.SR.Data}" SelectedIndex="{Binding SCursor.SR._IX}"
    ///                     Orientation="Vertical"
    ///                     DisplayMemberPath="_SUBJECT" SelectedValuePath="_SCHOOLCODE" />
    /// </code>
    /// </example>
    public partial class CRadioListBox : UserControl
    {
        #region Variable

        RadioButton m_radio;
        ObservableCollection<object> m_ocOItems;
        PropertyInfo[] m_pInfo;
        Type m_sourecType;
        object m_objItemsSource;
        string strValue;
        int m_iIndex;
        /// <summary>
        /// This stays false until the first OnRenderSizeChanged. Until then, property callbacks
        /// only store their values.
        /// </summary>
        bool bSizeChanged;
        bool bLoad;// Use for prevent update binding value onload

        object m_objSelectedValue;
        object m_objSelectedItem;
        int m_iSelectedIndex;
        #endregion
        #region DependencyProperty
        public static readonly DependencyProperty ItemsSourceProperty;
        public static readonly DependencyProperty SelectedValueProperty;
        public static readonly DependencyProperty SelectedIndexProperty;
        public static readonly DependencyProperty DisplayMemberPathProperty;
        public static readonly DependencyProperty SelectedValuePathProperty;
        public static readonly DependencyProperty SelectedItemProperty;

        public static readonly DependencyProperty OrientationProperty;
        public static readonly DependencyProperty ItemMarginProperty;

        static CRadioListBox()
        {
            OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(CRadioListBox), new PropertyMetadata(Orientation.Vertical));
            ItemMarginProperty = DependencyProperty.Register("ItemMargin", typeof(Thickness), typeof(CRadioListBox), new PropertyMetadata(new Thickness(0)));

            ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(object), typeof(CRadioListBox),
                                                                              new UIPropertyMetadata(default(object), OnItemsSourcePropertyChanged));

            SelectedValueProperty = DependencyProperty.Register("SelectedValue", typeof(object), typeof(CRadioListBox),
                                                                              new UIPropertyMetadata(default(object), OnSelectedValuePropertyChanged));

            // The default is -2 rather than -1, so a bound -1 still differs from the default and
            // raises OnSelectedIndexPropertyChanged.
            SelectedIndexProperty = DependencyProperty.Register("SelectedIndex", typeof(int), typeof(CRadioListBox),
                                                                              new UIPropertyMetadata(-2, OnSelectedIndexPropertyChanged));

            DisplayMemberPathProperty = DependencyProperty.Register("DisplayMemberPath", typeof(string), typeof(CRadioListBox),
                                                                              new UIPropertyMetadata(default(object), OnPathChanged));

            SelectedValuePathProperty = DependencyProperty.Register("SelectedValuePath", typeof(string), typeof(CRadioListBox),
                                                                              new UIPropertyMetadata(default(object), OnPathChanged));

            SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(CRadioListBox),
                                                                              new UIPropertyMetadata(default(object), OnSelectedItemPropertyChanged));
        }

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        public Thickness ItemMargin
        {
            get { return (Thickness)GetValue(ItemMarginProperty); }
            set { SetValue(ItemMarginProperty, value); }
        }

        #endregion DependencyProperty
        #region Events

        public event OptionEventHandler SelectionChanged;
        #endregion
        #region Public vars

        /// <summary>
        /// Interface get children controls
        /// </summary>
        public UIElementCollection Children
        {
            // Children holds one RadioButton per entry of Items, at the same index. Casts
            // elsewhere assume every child is a RadioButton.
            get { return this.stkMain.Children; }
        }
        #endregion
        #region Initialize

        /// <summary>
        /// Initialize object
        /// </summary>
        public CRadioListBox()
        {
            InitializeComponent();
            m_objSelectedValue = m_objSelectedItem = null;

            m_iIndex = m_iSelectedIndex = -1;
            strValue = null;
            bSizeChanged = bLoad = false;

            // Slot 0 holds the SelectedValuePath property and slot 1 the DisplayMemberPath
            // property.
            m_pInfo = new PropertyInfo[2];
            m_ocOItems = new ObservableCollection<object>();

            // Every add, insert, remove or clear on Items is mirrored as a radio in stkMain.
            m_ocOItems.CollectionChanged += Items_CollectionChanged;
            this.ItemMinHeight = 50;
        }

        /// <summary>
        /// Set value for Selected Index
        /// </summary>
        void SetSelectedIndex()
        {
            if (stkMain != null)
            {
                // Any negative index checks the first radio through UnselectAll rather than
                // leaving none checked. An index past the last radio changes nothing.
                if (m_iSelectedIndex <= -1)
                {
                    UnselectAll();
                    return;
                }

                // Only the target radio is set. Radios sharing one parent panel form one group in
                // WPF, so checking it unchecks the rest. Setting IsChecked raises Checked, which
                // writes the selection back to the bindings.
                for (int i = 0; i < this.Children.Count; i++)
                {
                    if (i == m_iSelectedIndex)
                    {
                        ((RadioButton)this.Children[i]).IsChecked = true;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Set value for SelectedValue
        /// </summary>
        void SetSelectedValue()
        {
            if (stkMain != null && m_objSelectedValue != null)
            {
                for (int i = 0; i < this.Children.Count; i++)
                {
                    m_radio = (RadioButton)this.Children[i];
                    if (!String.IsNullOrEmpty(this.SelectedValuePath) && !String.IsNullOrEmpty(this.DisplayMemberPath))
                    {
                        // With both paths set, the value property and the selected value are
                        // compared as strings, so an int 5 matches "5".
                        if (m_pInfo[0].GetValue(m_radio.Tag, null).ToString() == m_objSelectedValue.ToString())
                        {
                            m_radio.IsChecked = true;
                        }
                        else
                        {
                            m_radio.IsChecked = false;
                        }
                    }
                    else
                    if (object.Equals(m_objSelectedValue, m_radio.Tag))
                    {
                        m_radio.IsChecked = true;
                    }
                    else
                    {
                        m_radio.IsChecked = false;
                    }
                }
            }
        }

        /// <summary>
        /// Set value for SelectedItem
        /// </summary>
        void SetSelectedItem()
        {
            if (stkMain != null && m_objSelectedItem != null)
            {
                for (int i = 0; i < this.Children.Count; i++)
                {
                    m_radio = (RadioButton)this.Children[i];

                    // This is reference equality, so an item that is equal to a radio's Tag but is
                    // not the same instance checks nothing.
                    if (m_objSelectedItem == m_radio.Tag)
                    {
                        m_radio.IsChecked = true;
                    }
                    else
                    {
                        m_radio.IsChecked = false;
                    }
                }
            }
        }

        #endregion
        #region Private function

        /// <summary>
        /// Event work when collection change
        /// </summary>
        /// <param name="sender">Object trigger event</param>
        /// <param name="e">RoutedEventArgs</param>
        void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Returns early only when the panel is absent and the first layout has not run.
            // Otherwise every change to Items is mirrored into the radios.
            if (stkMain == null && !bSizeChanged)
            {
                return;
            }

            // For an Add this is the position of the new item. A plain Add appends, so the index
            // equals Count - 1.
            m_iIndex = e.NewStartingIndex;// index of child/option need to work with

            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                if (!String.IsNullOrEmpty(this.SelectedValuePath) && !String.IsNullOrEmpty(this.DisplayMemberPath))
                {
                    // The type and the two PropertyInfos are taken from the first item added and
                    // then reused. Items of any other type show their ToString text.
                    if (m_sourecType == null)
                    {
                        m_sourecType = m_ocOItems[m_iIndex].GetType();

                        m_pInfo[0] = m_sourecType.GetProperty(this.SelectedValuePath);
                        m_pInfo[1] = m_sourecType.GetProperty(this.DisplayMemberPath);
                    }

                    if (m_ocOItems[m_iIndex].GetType() == m_sourecType)
                    {
                        strValue = m_pInfo[1].GetValue(m_ocOItems[m_iIndex], null).ToString();
                    }
                    else
                    {
                        strValue = m_ocOItems[m_iIndex].ToString();
                    }
                }
                else
                if (m_ocOItems[m_iIndex] is ContentControl)
                {
                    try { strValue = ((ContentControl)m_ocOItems[m_iIndex]).Content.ToString(); }
                    catch { }
                }
                else
                {
                    strValue = m_ocOItems[m_iIndex].ToString();
                }

                // Each radio stays at the same position as its item in Items: it is appended at
                // the end, or inserted at the item's index otherwise.
                if (m_ocOItems.Count - 1 == m_iIndex)
                {
                    m_radio = new RadioButton { Content = strValue };
                    // ItemMargin is read only when a radio is created. Changing it later leaves
                    // existing radios as they are.
                    m_radio.Margin = this.ItemMargin;
                    m_radio.Tag = m_ocOItems[m_iIndex];
                    m_radio.Checked += radioButton_Checked;
                    this.Children.Add(m_radio);
                }
                else
                {
                    m_radio = new RadioButton { Content = strValue };
                    m_radio.Margin = this.ItemMargin;
                    m_radio.Tag = m_ocOItems[m_iIndex];
                    m_radio.Checked += radioButton_Checked;
                    this.Children.Insert(m_iIndex, m_radio);
                }

            }
            else
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                try { this.Children.Clear(); }
                catch { }
            }
            else
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                // Remove reports its position in OldStartingIndex, which is -1 when the position
                // is unknown, hence the guard.
                m_iIndex = e.OldStartingIndex;

                if (m_iIndex >= 0)
                {
                    this.Children.RemoveAt(m_iIndex);
                }
            }
            else
            if (e.Action == NotifyCollectionChangedAction.Replace)
            {
                m_iIndex = e.NewStartingIndex;

                // A Replace only renews the text of the radio at that position. The radio keeps
                // its place and its Checked handler.
                if (m_iIndex >= 0)
                {
                    if (!String.IsNullOrEmpty(this.SelectedValuePath) && !String.IsNullOrEmpty(this.DisplayMemberPath))
                    {
                        if (m_sourecType == null)
                        {
                            m_sourecType = m_ocOItems[m_iIndex].GetType();

                            m_pInfo[0] = m_sourecType.GetProperty(this.SelectedValuePath);
                            m_pInfo[1] = m_sourecType.GetProperty(this.DisplayMemberPath);
                        }

                        if (m_ocOItems[m_iIndex].GetType() == m_sourecType)
                        {
                            strValue = m_pInfo[1].GetValue(m_ocOItems[m_iIndex], null).ToString();
                        }
                        else
                        {
                            strValue = m_ocOItems[m_iIndex].ToString();
                        }
                    }
                    else
                    if (m_ocOItems[m_iIndex] is ListBoxItem)
                    {
                        strValue = ((ListBoxItem)m_ocOItems[m_iIndex]).Content.ToString();
                    }
                    else
                    {
                        strValue = m_ocOItems[m_iIndex].ToString();
                    }

                    ((RadioButton)this.Children[m_iIndex]).Content = strValue;
                }
            }
        }

        /// <summary>
        /// Event work when user changing item
        /// </summary>
        /// <param name="sender">Object trigger event</param>
        /// <param name="e">RoutedEventArgs</param>
        void radioButton_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            // While bLoad is set, a check only raises SelectionChanged and clears the flag. The
            // selection is not tracked and nothing is written back.
            if (bLoad)
            {
                if (SelectionChanged != null)
                {
                    SelectionChanged(this, new OptionArgs());
                }
                bLoad = false;
            }
            else
            {
                m_radio = (RadioButton)sender;
                m_objSelectedItem = m_radio.Tag;

                // The index is the radio's position among Children, which mirrors its item's
                // position in Items.
                for (int i = 0; i < this.Children.Count; i++)
                {
                    if (this.Children[i] == m_radio)
                    {
                        m_iSelectedIndex = i;
                        break;
                    }
                }

                // The value is read through SelectedValuePath only for an array source with both
                // paths set, since m_pInfo[0] is resolved only then. Any other source uses the item
                // itself as the value.
                if (m_objItemsSource != null && m_objItemsSource is System.Array && !String.IsNullOrEmpty(this.SelectedValuePath) && !String.IsNullOrEmpty(this.DisplayMemberPath))
                {
                    m_objSelectedValue = m_pInfo[0].GetValue(m_objSelectedItem, null);
                }
                else
                {
                    m_objSelectedValue = m_objSelectedItem;
                }


                m_objSelectedItem = m_radio.Tag;

                BindingExpression be = this.GetBindingExpression(CRadioListBox.SelectedItemProperty);
                PropertyInfo pi = null;
                object obj = null;
                string[] path = null;
                if (be != null)
                {
                    // The selection is written straight into the bound source property by
                    // reflection, and only for Default or TwoWay bindings. OneWay and OneTime
                    // bindings are left as they are.
                    if (be.ParentBinding.Mode == BindingMode.Default || be.ParentBinding.Mode == BindingMode.TwoWay)
                    {
                        // With a RelativeSource only the first two dot-separated segments are
                        // used. The first is read from DataItem through the ancestor type, and the
                        // second is set on that result. For "DataContext.Choice" that is
                        // DataItem.DataContext, then its Choice property.
                        if (be.ParentBinding.RelativeSource != null)
                        {
                            path = be.ParentBinding.Path.Path.Split(new Char[] { '.' });
                            pi = be.ParentBinding.RelativeSource.AncestorType.GetProperty(path[0]);
                            obj = pi.GetValue(be.DataItem, null);
                            pi = obj.GetType().GetProperty(path[1]);
                        }
                        else
                        {
                            // Without a RelativeSource the whole path string is looked up as a
                            // single property name on DataItem.
                            obj = be.DataItem;
                            pi = be.DataItem.GetType().GetProperty(be.ParentBinding.Path.Path);
                        }

                        pi.SetValue(obj, m_objSelectedItem, null);
                    }
                }

                be = this.GetBindingExpression(CRadioListBox.SelectedIndexProperty);
                if (be != null)
                {
                    if (be.ParentBinding.Mode == BindingMode.Default || be.ParentBinding.Mode == BindingMode.TwoWay)
                    {
                        if (be.ParentBinding.RelativeSource != null)
                        {
                            path = be.ParentBinding.Path.Path.Split(new Char[] { '.' });
                            pi = be.ParentBinding.RelativeSource.AncestorType.GetProperty(path[0]);

                            obj = pi.GetValue(be.DataItem, null);
                            pi = obj.GetType().GetProperty(path[1]);
                        }
                        else
                        {
                            obj = be.DataItem;
                            path = be.ParentBinding.Path.Path.Split('.');
                            for (int j = 0; j < path.Length - 1; j++)
                            {
                                obj = obj.GetType().GetProperty(path[j]).GetValue(obj, null);
                            }
                            pi = obj.GetType().GetProperty(path[path.Length - 1]);
                        }

                        // Convert.ToByte throws OverflowException for an index outside 0 to 255.
                        if (pi.PropertyType == typeof(byte))
                        {
                            pi.SetValue(obj, Convert.ToByte(m_iSelectedIndex), null);
                        }
                        else
                        {
                            pi.SetValue(obj, m_iSelectedIndex, null);
                        }
                    }
                }

                be = this.GetBindingExpression(CRadioListBox.SelectedValueProperty);
                if (be != null)
                {
                    if (be.ParentBinding.Mode == BindingMode.Default || be.ParentBinding.Mode == BindingMode.TwoWay)
                    {
                        if (be.ParentBinding.RelativeSource != null)
                        {
                            path = be.ParentBinding.Path.Path.Split('.');
                            pi = be.ParentBinding.RelativeSource.AncestorType.GetProperty(path[0]);
                            obj = pi.GetValue(be.DataItem, null);
                            pi = obj.GetType().GetProperty(path[1]);
                        }
                        else
                        {
                            obj = be.DataItem;
                            pi = be.DataItem.GetType().GetProperty(be.ParentBinding.Path.Path);
                        }

                        // This writes the tracked value, because the SelectedValue getter returns
                        // m_objSelectedValue rather than the dependency property.
                        pi.SetValue(obj, SelectedValue, null);
                    }
                }

                if (SelectionChanged != null)
                {
                    SelectionChanged(this, new OptionArgs());
                }
            }
        }

        /// <summary>
        /// Update Items
        /// </summary>
        void UpdateItems()
        {
            try
            {
                if (stkMain != null)
                {
                    int i = 0;
                    // For an array source Items is cleared and refilled. Each Add raises
                    // Items_CollectionChanged, which builds a radio, and Clear raises Reset, which
                    // removes the old radios.
                    if (m_objItemsSource != null && m_objItemsSource is System.Array)
                    {
                        this.Items.Clear();

                        System.Array ar = ((System.Array)m_objItemsSource);

                        if (!String.IsNullOrEmpty(this.SelectedValuePath) && !String.IsNullOrEmpty(this.DisplayMemberPath))
                        {
                            // Expects m_sourecType to hold the array's element type, set by
                            // OnItemsSourcePropertyChanged or OnRenderSizeChanged.
                            m_pInfo[0] = m_sourecType.GetProperty(this.SelectedValuePath);
                            m_pInfo[1] = m_sourecType.GetProperty(this.DisplayMemberPath);

                            for (i = 0; i < ar.Length; i++)
                            {
                                this.Items.Add(ar.GetValue(i));
                            }
                        }
                        else
                        {
                            // Without both paths each element becomes its ToString text. Tag,
                            // SelectedItem and SelectedValue are then strings, not the original
                            // elements.
                            for (i = 0; i < ar.Length; i++)
                            {
                                this.Items.Add(ar.GetValue(i).ToString());
                            }
                        }
                    }
                    else
                    if (this.Items.Count > 0 && this.Children.Count == 0)
                    {
                        for (m_iIndex = 0; m_iIndex < this.Items.Count; m_iIndex++)
                        {
                            strValue = m_ocOItems[m_iIndex].ToString();
                            m_radio = new RadioButton { Content = strValue };
                            m_radio.Margin = this.ItemMargin;
                            m_radio.Tag = m_ocOItems[m_iIndex];
                            this.Children.Add(m_radio);
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Event work when DisplayMemberPath or SelectedValuePath changed values
        /// </summary>
        /// <param name="sender">Object trigger event</param>
        /// <param name="e">DependencyPropertyChangedEventArgs</param>
        protected static void OnPathChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            CRadioListBox lb = (CRadioListBox)sender;
            // Before the first layout the paths are only stored, and OnRenderSizeChanged applies
            // them.
            if (lb.bSizeChanged)
            {
                lb.UpdateItems();
            }
        }

        /// <summary>
        /// Event work when ItemsSource changed values
        /// </summary>
        /// <param name="sender">Object trigger event</param>
        /// <param name="e">DependencyPropertyChangedEventArgs</param>
        protected static void OnItemsSourcePropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            CRadioListBox lb = (CRadioListBox)sender;

            if (e.NewValue != null)
            {
                // Only arrays are taken as a source. A non-null value of any other type is
                // ignored, and the previous source stays in place.
                if (e.NewValue is Array)
                {
                    lb.m_objItemsSource = e.NewValue;
                    if (lb.bSizeChanged)
                    {
                        // This is the element type, e.g. String for a string[], and the two path
                        // properties are looked up on it.
                        lb.m_sourecType = ((Array)e.NewValue).GetType().GetElementType();
                        lb.UpdateItems();
                    }
                }
            }
            else
            {
                // Clearing Items raises Reset, which removes every radio.
                lb.Items.Clear();
                lb.m_objItemsSource = null;
            }
        }

        /// <summary>
        /// Event work when SelectedItem changed values
        /// </summary>
        /// <param name="sender">Object trigger event</param>
        /// <param name="e">DependencyPropertyChangedEventArgs</param>
        protected static void OnSelectedItemPropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            CRadioListBox lb = (CRadioListBox)sender;

            // A null SelectedItem is ignored, so it does not clear the current check.
            if (e.NewValue != null)
            {
                lb.m_objSelectedItem = e.NewValue;
                // Before the first layout the item is only stored, and OnRenderSizeChanged applies
                // it.
                if (lb.bSizeChanged)
                {
                    lb.SetSelectedItem();
                }
            }
        }

        /// <summary>
        /// Event work when SelectedValue changed values
        /// </summary>
        /// <param name="sender">Object trigger event</param>
        /// <param name="e">DependencyPropertyChangedEventArgs</param>
        protected static void OnSelectedValuePropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            CRadioListBox lb = (CRadioListBox)sender;

            // A null SelectedValue is ignored, so it does not clear the current check.
            if (e.NewValue != null)
            {
                lb.m_objSelectedValue = e.NewValue;
                if (lb.bSizeChanged)
                {
                    lb.SetSelectedValue();
                }
            }
        }

        /// <summary>
        /// Event work when SelectedIndex changed values
        /// </summary>
        /// <param name="sender">Object trigger event</param>
        /// <param name="e">DependencyPropertyChangedEventArgs</param>
        protected static void OnSelectedIndexPropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            CRadioListBox lb = (CRadioListBox)sender;

            if (e.NewValue != null)
            {
                lb.m_iSelectedIndex = Convert.ToInt32(e.NewValue);
                // Before the first layout the index is only stored, and OnRenderSizeChanged
                // applies it.
                if (lb.bSizeChanged)
                {
                    lb.SetSelectedIndex();
                }
            }
        }

        #endregion
        #region Public function
        /// <summary>
        /// Gets or sets the collection of values to display.
        /// </summary>
        /// <value>The collection of values to display.</value>
        /// <example>
        /// To bind to a defined collection:
        /// <code lang="XAML" number="103" title="Usage">
        /// &lt;fis:CRadioListBox.ItemsSource&gt;
        ///     &lt;x:Array Type="{x:Type sys:String}"&gt;
        ///         &lt;sys:String&gt;Option1&lt;/sys:String&gt;
        ///         &lt;sys:String&gt;Option2&lt;/sys:String&gt;
        ///         &lt;sys:String&gt;Option3&lt;/sys:String&gt;
        ///     &lt;/x:Array&gt;
        /// &lt;/fis:CRadioListBox.ItemsSource&gt;
        /// </code>
        /// Or use binding to complex source.
        /// <code lang="XAML" number="104-105" title="Usage">
        /// &lt;fis:CRadioListBox ItemsSource="{Binding SAMA11.Select.Data, Mode=TwoWay}" Orientation="Vertical" SelectedIndex="{Binding SAMA11._IX, Mode=TwoWay}"
        ///                         DisplayMemberPath="_TITLE" SelectedValuePath="_KEY_TEXT" /&gt;
        /// </code>
        /// </example>
        public ObservableCollection<object> Items
        {
            get { return m_ocOItems; }
            set
            {
                if (m_ocOItems != null)
                {
                    m_ocOItems.CollectionChanged -= Items_CollectionChanged;
                }
                m_ocOItems = value;
                if (m_ocOItems != null)
                {
                    m_ocOItems.CollectionChanged += Items_CollectionChanged;
                }
            }
        }

        public double ItemMinHeight
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a string that specifies the property of the source to display.
        /// <b>NOT work with ItemsSource is a list of textstring</b>
        /// </summary>
        /// <example>
        /// Need a list object with a string word You want display to user.<br />
        /// For example you have an Object named <b>obj_A</b> includes 2 fields <b>Field_1</b> and <b>Field_2</b>.<br />
        /// This property is the field you want user view in List Box.<br />
        /// See the Usage for more.
        /// <code lang="XAML" number="106-107" title="Usage">
        /// &lt;fis:CRadioListBox ItemsSource="{Binding SAMA51.Select.Data, Mode=TwoWay}"
        ///     SelectedIndex="{Binding SAMA51._IX, Mode=TwoWay}"
        ///     DisplayMemberPath="Field_1" SelectedValuePath="Field_2" /&gt;
        /// </code>
        /// </example>
        public string DisplayMemberPath
        {
            // Convert.ToString turns null into an empty string. Both paths are tested with
            // IsNullOrEmpty, so null and empty both mean unset.
            get { return Convert.ToString(GetValue(DisplayMemberPathProperty)); }
            set { SetValue(DisplayMemberPathProperty, value); }
        }

        /// <summary>
        /// Gets or sets the path of a property of your object that will be used as the actual Value for the selected item. <b>
        /// NOT work with ItemsSource is a list of textstring</b>
        /// </summary>
        /// <example>
        /// Need a list object which include property you want to use for the actual Value for the selected item.<br />
        /// For example you have an Object named <b>obj_A</b> includes 2 fields <b>Field_1</b> and <b>Field_2</b>.<br />
        /// The List object actual Value!<br />
        /// See the Usage for more.
        /// <code lang="XAML" in="FControls;component/TimePickerControl/CRadioListBox.xaml.cs" range="102-113" title="Usage"></code>
        /// </example>
        public string SelectedValuePath
        {
            get { return Convert.ToString(GetValue(SelectedValuePathProperty)); }
            set { SetValue(SelectedValuePathProperty, value); }
        }

        /// <summary>
        /// Gets or sets the index of the currently selected item in a ListBox.
        /// </summary>
        /// <value>The index of the currently selected item.</value>
        /// <example>
        /// Binding value to a index properties.<br />
        /// Ex: <i>SAMA11._IX</i> is a Cursor's Index properties
        /// <code lang="XAML" number="108-109" title="Usage">
        /// &lt;fis:CRadioListBox ItemsSource="{Binding SAMA11.Select.Data, Mode=TwoWay}" Orientation="Vertical" SelectedIndex="{Binding SAMA11._IX, Mode=TwoWay}"
        ///                     DisplayMemberPath="_TITLE" SelectedValuePath="_KEY_TEXT" /&gt;
        /// </code>
        /// </example>
        public int SelectedIndex
        {
            // The getter returns the tracked field, so it reflects the last click and not only the
            // last value set through SetValue.
            get { return m_iSelectedIndex; }
            set { SetValue(SelectedIndexProperty, value); }
        }

        /// <summary>
        /// Gets or sets the currently selected item in a ListBox.
        /// </summary>
        /// <value>The selected item.</value>
        /// <example>
        /// Binding value to an object.<br />
        /// Ex: <i>row</i> is a Cursor before.
        /// <code lang="XAML" number="110-111" title="Usage">
        /// &lt;fis:CRadioListBox ItemsSource="{Binding SAMA11.Select.Data, Mode=TwoWay}" Orientation="Vertical" SelectedItem="{Binding SAMA11.Select.Data.row, Mode=TwoWay}"
        ///                     DisplayMemberPath="_TITLE" SelectedValuePath="_KEY_TEXT" /&gt;
        /// </code>
        /// </example>
        public object SelectedItem
        {
            get { return m_objSelectedItem; }
            set { SetValue(SelectedItemProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value of the SelectedValuePath property of the currently selected item.
        /// </summary>
        /// <value>The value of the currently selected item.</value>
        /// <example>
        /// How it work: Get <i>row</i>'s property path named "_KEY_TEXT" value.
        /// <code lang="XAML" number="112-113" title="Usage">
        /// &lt;fis:CRadioListBox ItemsSource="{Binding SAMA11.Select.Data, Mode=TwoWay}" Orientation="Vertical" SelectedValue="{Binding SAMA94.Input._KEY_TEXT, Mode=TwoWay}"
        ///                     DisplayMemberPath="_TITLE" SelectedValuePath="_KEY_TEXT" /&gt;
        /// </code>
        /// </example>
        public object SelectedValue
        {
            get { return m_objSelectedValue; }
            set { SetValue(SelectedValueProperty, value); }
        }

        #region Method/Function special

        /// <summary>
        /// Gets or sets a collection used to generate the content of the RadioListBox.
        /// </summary>
        /// <value>The collection of choice to display.</value>
        public object ItemsSource
        {
            get { return GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }
        #endregion
        #endregion

        #region Other function

        /// <summary>
        /// Tasking when trigger measure size event.
        /// </summary>
        /// <param name="sizeInfo">SizeChangedInfo information</param>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            if (bSizeChanged == false)
            {
                // Radios built here use only Content or ToString text. The display and value paths
                // are applied afterwards by UpdateItems, and only for an array source.
                this.Children.Clear();
                if (m_ocOItems != null && m_ocOItems.Count > 0)
                {
                    for (m_iIndex = 0; m_iIndex < this.Items.Count; m_iIndex++)
                    {
                        if (m_ocOItems[m_iIndex] is ContentControl)
                        {
                            try { strValue = ((ContentControl)m_ocOItems[m_iIndex]).Content.ToString(); }
                            catch { }
                        }
                        else
                        {
                            strValue = m_ocOItems[m_iIndex].ToString();
                        }

                        m_radio = new RadioButton { Content = strValue };
                        m_radio.Margin = this.ItemMargin;
                        m_radio.Tag = m_ocOItems[m_iIndex];
                        m_radio.Checked += radioButton_Checked;
                        this.Children.Add(m_radio);
                    }
                }
                // The flag only ever flips from false to true here, so this block runs on the
                // first size change alone. It is set before UpdateItems and the selection so that
                // later property callbacks act at once instead of only storing their values.
                bSizeChanged = !bSizeChanged;

                // UpdateItems clears Items, so the radios just built are replaced by ones built
                // from the array.
                if (m_objItemsSource != null && m_objItemsSource is System.Array)
                {
                    m_sourecType = ((Array)m_objItemsSource).GetType().GetElementType();
                    this.UpdateItems();
                }

                // On first layout the selection is applied by precedence: SelectedValue, then
                // SelectedItem, then SelectedIndex.
                if (m_objSelectedValue != null)
                {
                    this.SetSelectedValue();
                }
                else
                if (m_objSelectedItem != null)
                {
                    this.SetSelectedItem();
                }
                else
                {
                    this.SetSelectedIndex();
                }
            }
            base.OnRenderSizeChanged(sizeInfo);
        }

        /// <summary>
        /// Check the first child RadioButton and uncheck all others
        /// </summary>
        /// <example>
        /// Use in Verify event, after that get the selected value by property
        /// </example>
        public void UnselectAll()
        {
            // With no radios nothing changes, and the tracked selection keeps its old values.
            if (this.Children.Count > 0)
            {
                m_iSelectedIndex = 0;

                ((RadioButton)this.Children[0]).IsChecked = true;
                // Setting IsChecked above raises Checked synchronously when the first radio was
                // not already checked, and that handler records the selection and writes the
                // bindings. These lines then set the item again and compute the value by path
                // regardless of the source type.
                m_objSelectedItem = ((RadioButton)this.Children[0]).Tag;
                if (!String.IsNullOrEmpty(this.SelectedValuePath) && !String.IsNullOrEmpty(this.DisplayMemberPath))
                {
                    m_objSelectedValue = m_pInfo[0].GetValue(m_objSelectedItem, null);
                }
                else
                {
                    m_objSelectedValue = m_objSelectedItem;
                }

                for (int i = 1; i < this.Children.Count; i++)
                {
                    ((RadioButton)this.Children[i]).IsChecked = false;
                }
            }
        }
        #endregion
    }
}

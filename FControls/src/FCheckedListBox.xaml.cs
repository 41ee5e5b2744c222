/*
 * A WPF user control that shows one CheckBox per entry of its Items collection inside stkMain and
 * reports the checked set as SelectedItems, SelectedIndices, SelectedValues and a bit-packed
 * FlagValue. An array given as ItemsSource is copied into Items, and Items_CollectionChanged
 * creates, inserts, removes or relabels the matching CheckBox so that Children index i always
 * follows Items index i. The first render with a nonzero size runs OnRenderSizeChanged, which
 * rebuilds the boxes, sets bSizeChanged and applies any stored selection; before that, the
 * property callbacks only store values. Each check or uncheck goes through m_check_Checked, which
 * recomputes all selection results, writes them back to two-way bindings by reflection and raises
 * SelectionChanged. Programmatic selection sets bSetVal so that this recompute runs once
 * afterwards rather than once per box.
 */
using System;
using System.Windows;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Reflection;
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Threading;

namespace FControls
{
    /// <summary>
    /// Interaction logic for FCheckedListBox.xaml
    /// </summary>
    public partial class FCheckedListBox : UserControl
    {

        #region Private Fields
        /// <summary>
        /// Scratch reference reused by most methods for the CheckBox being built or read; it
        /// carries no meaning from one call to the next.
        /// </summary>
        private CheckBox m_check;
        /// <summary>
        /// Backing list for Items; entry i corresponds to the CheckBox at Children[i].
        /// </summary>
        private ObservableCollection<Object> m_ocOItems;
        /// <summary>
        /// Slot 0 holds the property named by SelectedValuePath and slot 1 the property named by
        /// DisplayMemberPath, both looked up on m_sourecType.
        /// </summary>
        private PropertyInfo[] m_pInfo;
        /// <summary>
        /// Item type that the two path properties apply to; items of any other type fall back to
        /// ToString for both caption and value.
        /// </summary>
        private Type m_sourecType;
        private Object m_objItemsSource;
        private string strValue;
        /// <summary>
        /// Position in Items being handled by a collection change or a rebuild loop.
        /// </summary>
        private int m_iIndex;
        /// <summary>
        /// bSizeChanged turns true once, on the first render whose width and height are both above
        /// zero, and gates every property callback. When bLoad is true, m_check_Checked only clears
        /// it and raises SelectionChanged.
        /// </summary>
        private bool bSizeChanged, bLoad;
        /// <summary>
        /// Cached results returned by the SelectedValues and SelectedItems getters; they are
        /// refreshed by the callbacks and by m_check_Checked.
        /// </summary>
        private object m_objSelectedValues, m_objSelectedItems;
        private int[] m_iSelectedIndeces;
        private object m_objVal;
        /// <summary>
        /// Position returned by Array.IndexOf in SetSelectedItems.
        /// </summary>
        private int iSelect;
        /// <summary>
        /// Scratch list that m_check_Checked clears and refills once for each result array.
        /// </summary>
        private System.Collections.ArrayList arrList;
        /// <summary>
        /// While true, m_check_Checked returns at once, so boxes toggled in code do not each
        /// trigger a recompute and write-back.
        /// </summary>
        private bool bSetVal;
        #endregion Private Fields

        /// <summary>
        /// Bit position of the first box in the flag value; box i maps to bit i + FlagStartIndex.
        /// </summary>
        public byte FlagStartIndex
        {
            get { return (Byte)GetValue(FlagStartIndexProperty); }
            set { SetValue(FlagStartIndexProperty, value); }
        }

        /// <summary>
        /// Chooses the flag width used by getFlag and setFlag: LONG gives ulong, INT or NONE gives
        /// uint, and any other value gives byte.
        /// </summary>
        public CheckFlagType FlagType
        {
            get { return (CheckFlagType)GetValue(FlagTypeProperty); }
            set { SetValue(FlagTypeProperty, value); }
        }

        public object FlagValue
        {
            get { return GetValue(FlagValueProperty); }
            set { SetValue(FlagValueProperty, value); }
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

        public event OptionEventHandler SelectionChanged;

        /// <summary>
        /// The CheckBoxes live in stkMain, in the same order as Items.
        /// </summary>
        public UIElementCollection Children
        {
            get { return stkMain.Children; }
        }

        public static readonly DependencyProperty OrientationProperty =
                          DependencyProperty.Register("Orientation", typeof(Orientation),
          typeof(FCheckedListBox), new PropertyMetadata(Orientation.Vertical));

        public static readonly DependencyProperty ItemMarginProperty =
                  DependencyProperty.Register("ItemMargin", typeof(Thickness), typeof(FCheckedListBox), new PropertyMetadata(new Thickness(0)));

        /// <summary>
        /// Only Array values are used. Any other non-null value is ignored, and null clears Items.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(object), typeof(FCheckedListBox), new UIPropertyMetadata(null, OnItemsSourcePropertyChanged));

        public static readonly DependencyProperty SelectedValuesProperty = DependencyProperty.Register("SelectedValues", typeof(object), typeof(FCheckedListBox), new UIPropertyMetadata(null, OnSelectedValuesPropertyChanged));

        public static readonly DependencyProperty SelectedIndicesProperty = DependencyProperty.Register("SelectedIndices", typeof(object), typeof(FCheckedListBox), new UIPropertyMetadata(null, OnSelectedIndicesPropertyChanged));

        public static readonly DependencyProperty DisplayMemberPathProperty = DependencyProperty.Register("DisplayMemberPath", typeof(string), typeof(FCheckedListBox), new UIPropertyMetadata(null, OnPathChanged));

        public static readonly DependencyProperty SelectedValuePathProperty = DependencyProperty.Register("SelectedValuePath", typeof(string), typeof(FCheckedListBox), new UIPropertyMetadata(null, OnPathChanged));

        /// <summary>
        /// Registered under the name SelectedItem, while the wrapper property is SelectedItems; it
        /// carries an array of item objects.
        /// </summary>
        public static readonly DependencyProperty SelectedItemsProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(FCheckedListBox), new UIPropertyMetadata(null, OnSelectedItemPropertyChanged));

        public static readonly DependencyProperty FlagTypeProperty = DependencyProperty.Register("FlagType", typeof(CheckFlagType), typeof(FCheckedListBox), new UIPropertyMetadata(CheckFlagType.NONE));
        public static readonly DependencyProperty FlagValueProperty = DependencyProperty.Register("FlagValue", typeof(object), typeof(FCheckedListBox), new UIPropertyMetadata(null, OnFlagValuePropertyChanged));

        public static readonly DependencyProperty FlagStartIndexProperty = DependencyProperty.Register("FlagStartIndex", typeof(byte), typeof(FCheckedListBox), new UIPropertyMetadata((byte)0));

        /// <summary>
        /// Either path change repopulates from ItemsSource through UpdateItems.
        /// </summary>
        protected static void OnPathChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((FCheckedListBox)sender).UpdateItems();
        }
        /// <summary>
        /// Null is ignored. Before the first render the value stays only in the dependency property
        /// and is applied later by OnRenderSizeChanged. After that, setFlag runs with bSetVal set,
        /// and one direct m_check_Checked call then recomputes the results and writes them back.
        /// </summary>
        protected static void OnFlagValuePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            FCheckedListBox q = (FCheckedListBox)sender;

            if (e.NewValue != null)
            {
                q.bSetVal = true;
                if (q.bSizeChanged)
                    q.setFlag(e.NewValue);
                q.bSetVal = false;
                if (q.bSizeChanged)
                    q.m_check_Checked(null, null);
            }
        }
        /// <summary>
        /// The element type comes from the array type, so a Person[] gives Person. UpdateItems
        /// needs this type to resolve both paths, so it is set just before the rebuild.
        /// </summary>
        protected static void OnItemsSourcePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            FCheckedListBox c = (FCheckedListBox)sender;
            if (e.NewValue != null)
            {
                if (e.NewValue is Array)
                {
                    c.m_objItemsSource = e.NewValue;
                    if (c.bSizeChanged)
                    {
                        c.m_sourecType = c.m_objItemsSource.GetType().GetElementType();

                        c.UpdateItems();
                    }
                }
            }
            else
            {
                c.Items.Clear();
                c.m_objItemsSource = null;
            }
        }
        /// <summary>
        /// Stores the item array and, after the first render, checks the boxes whose Tag is in it.
        /// It then calls m_check_Checked once; null unchecks every box instead.
        /// </summary>
        protected static void OnSelectedItemPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            FCheckedListBox q = (FCheckedListBox)sender;

            if (e.NewValue != null)
            {
                q.m_objSelectedItems = e.NewValue;
                q.bSetVal = true;
                if (q.bSizeChanged)
                    q.SetSelectedItems();
                q.bSetVal = false;
                if (q.bSizeChanged)
                    q.m_check_Checked(null, null);
            }
            else
            {
                if (q.bSizeChanged)
                    q.UnselectAll();
            }
        }

        /// <summary>
        /// Stores the value array and, after the first render, checks boxes by comparing values.
        /// The later single m_check_Checked call refreshes SelectedItems and SelectedIndices to
        /// match; null unchecks everything.
        /// </summary>
        protected static void OnSelectedValuesPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            FCheckedListBox c = (FCheckedListBox)sender;
            if (e.NewValue != null)
            {
                c.m_objSelectedValues = e.NewValue;
                c.bSetVal = true;
                if (c.bSizeChanged)
                    c.SetSelectedValues();
                c.bSetVal = false;
                if (c.bSizeChanged)
                    c.m_check_Checked(null, null);
            }
            else
            {
                if (c.bSizeChanged)
                    c.UnselectAll();
            }
        }

        /// <summary>
        /// Null, a non-array or an empty array are all treated as clearing the selection. A
        /// non-empty array has to be an int[] for the cast to succeed.
        /// </summary>
        protected static void OnSelectedIndicesPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            FCheckedListBox c = (FCheckedListBox)sender;
            if (e.NewValue != null && e.NewValue is Array && ((Array)e.NewValue).Length > 0)
            {
                c.m_iSelectedIndeces = (int[])e.NewValue;
                c.bSetVal = true;
                if (c.bSizeChanged)
                    c.SetSelectedIndeces();
                c.bSetVal = false;
                if (c.bSizeChanged)
                    c.m_check_Checked(null, null);
            }
            else
            {
                if (c.bSizeChanged)
                    c.UnselectAll();
            }
        }

        public ObservableCollection<Object> Items
        {
            get
            {
                return this.m_ocOItems;
            }
            set
            {
                this.m_ocOItems = value;
            }
        }

        public double ItemMinHeight
        {
            get;
            set;
        }

        public string DisplayMemberPath
        {
            get
            {
                return Convert.ToString(GetValue(DisplayMemberPathProperty));
            }
            set
            {
                SetValue(DisplayMemberPathProperty, value);
            }
        }

        public string SelectedValuePath
        {
            get
            {
                return Convert.ToString(GetValue(SelectedValuePathProperty));
            }
            set
            {
                SetValue(SelectedValuePathProperty, value);
            }
        }

        /// <summary>
        /// The getter returns the cached array rather than the dependency property value; the two
        /// can differ after user clicks until write-back runs.
        /// </summary>
        public Object SelectedIndices
        {
            get
            {
                return m_iSelectedIndeces;
            }
            set
            {
                SetValue(SelectedIndicesProperty, value);
            }
        }

        public Object SelectedItems
        {
            get
            {
                return m_objSelectedItems;
            }
            set
            {
                SetValue(SelectedItemsProperty, value);
            }
        }

        public Object SelectedValues
        {
            get { return m_objSelectedValues; }
            set
            {
                SetValue(SelectedValuesProperty, value);
            }
        }

        public Object ItemsSource
        {
            get
            {
                return GetValue(ItemsSourceProperty);
            }
            set
            {
                SetValue(ItemsSourceProperty, value);
            }
        }



        public bool IsFlag
        {
            get; set;
        }

        #region Constructors
        /// <summary>
        /// Initialises the selection caches to empty, sizes the path-property slots to two and
        /// hooks Items before any item is added.
        /// </summary>
        public FCheckedListBox()
        {
            this.InitializeComponent();

            m_objSelectedValues = m_objSelectedItems = null;
            m_iIndex = -1;
            m_iSelectedIndeces = null;
            strValue = null;
            bSizeChanged = bLoad = false;
            m_pInfo = new PropertyInfo[2];
            m_ocOItems = new ObservableCollection<Object>();
            // Subscribed here so that every later change to Items is mirrored in Children.
            m_ocOItems.CollectionChanged += new NotifyCollectionChangedEventHandler(this.Items_CollectionChanged);
            this.ItemMinHeight = 50.0;
            arrList = new System.Collections.ArrayList();
            bSetVal = false;
            IsFlag = false;
        }

        /// <summary>
        /// Box i is checked exactly when i appears in the array; indices past the last box have no
        /// effect. Example: [0, 2] with four boxes gives checked, unchecked, checked, unchecked.
        /// </summary>
        private void SetSelectedIndeces()
        {
            if (stkMain != null)
            {
                if (m_iSelectedIndeces == null || m_iSelectedIndeces.Length == 0)
                {
                    UnselectAll();
                    return;
                }
                for (int i = 0; i < Children.Count; i++)
                    ((CheckBox)Children[i]).IsChecked = Array.Exists(m_iSelectedIndeces, p => p == i);
            }
        }
        /// <summary>
        /// Unchecks all boxes, then checks each box whose value matches an entry by string
        /// comparison, so an int 3 matches a string "3".
        /// </summary>
        private void SetSelectedValues()
        {
            if (stkMain != null)
            {
                UnselectAll();
                if (m_objSelectedValues != null && m_objSelectedValues is Array && ((Array)m_objSelectedValues).Length > 0)
                {
                    int j = 0;
                    for (int i = 0; i < Children.Count; i++)
                    {

                        m_check = (CheckBox)Children[i];
                        m_objVal = m_check.Tag;
                        Array objVal = (Array)m_objSelectedValues;
                        // With a source type and both paths set, the compared value is the box
                        // item's SelectedValuePath property; otherwise it is the item itself.
                        if (m_sourecType != null && m_objVal.GetType() == m_sourecType && !string.IsNullOrEmpty(SelectedValuePath) && !string.IsNullOrEmpty(DisplayMemberPath))
                        {
                            m_check.IsChecked = false;
                            for (j = 0; j < objVal.Length; j++)
                            {
                                if (objVal.GetValue(j).ToString() == m_pInfo[0].GetValue(m_objVal, null).ToString())
                                {
                                    m_check.IsChecked = true;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            m_check.IsChecked = false;
                            for (j = 0; j < objVal.Length; j++)
                            {
                                if (objVal.GetValue(j).ToString() == m_objVal.ToString())
                                {
                                    m_check.IsChecked = true;
                                    break;
                                }
                            }
                        }
                    }
                }

            }
        }
        /// <summary>
        /// Packs the boxes into a bit mask in which box i sets bit i + FlagStartIndex. Example:
        /// FlagStartIndex 1 with boxes checked, unchecked, checked sets bits 1 and 3, giving 10.
        /// </summary>
        public Object getFlag()
        {
            int i;
            if (FlagType == CheckFlagType.LONG)
            {
                i = 0;
                ulong bits = 0;
                for (i = 0; i < Children.Count; i++)
                {
                    m_check = (CheckBox)Children[i];
                    // The shift is done on ulong, so C# uses only the low six bits of the count.
                    bits |= ((m_check.IsChecked == true ? (ulong)1 : (ulong)0) << Convert.ToInt32(i + Convert.ToInt32(FlagStartIndex)));
                }
                return bits;
            }
            else
                if (FlagType == CheckFlagType.INT || FlagType == CheckFlagType.NONE)
                {
                    i = 0;
                    uint bits = 0;
                    for (i = 0; i < Children.Count; i++)
                    {
                        m_check = (CheckBox)Children[i];
                        // The shift is done on int and then cast, so positions from 32 upward wrap
                        // because C# uses only the low five bits of the count.
                        bits |= (uint)((m_check.IsChecked == true ? 1 : 0) << Convert.ToInt32(i + Convert.ToInt32(FlagStartIndex)));
                    }
                    return bits;
                }
                else
                {
                    i = 0;
                    byte bits = 0;
                    for (i = 0; i < Children.Count; i++)
                    {
                        m_check = (CheckBox)Children[i];
                        // Bits shifted above position 7 are lost in the cast to byte.
                        bits |= (byte)((m_check.IsChecked == true ? 1 : 0) << Convert.ToInt16(i + Convert.ToInt32(FlagStartIndex)));
                    }
                    return bits;
                }
        }
        /// <summary>
        /// Unpacks a mask into the boxes. Each box is checked when bit i + FlagStartIndex is set,
        /// by masking with 2 to that power and shifting the result back to 0 or 1. Example: value
        /// 10 with FlagStartIndex 1 checks boxes 0 and 2. The Convert calls throw on negative or
        /// out-of-range values.
        /// </summary>
        public void setFlag(Object value)
        {
            if (stkMain != null)
            {
                UnselectAll();
                int i;
                if (FlagType == CheckFlagType.LONG)
                {
                    i = 0;
                    ulong objval = Convert.ToUInt64(value);
                    for (i = 0; i < Children.Count; i++)
                    {
                        m_check = (CheckBox)Children[i];
                        m_check.IsChecked = (ulong)(objval & (ulong)Math.Pow(2, Convert.ToInt32(i + Convert.ToInt32(FlagStartIndex)))) >> Convert.ToInt32(i + Convert.ToInt32(FlagStartIndex)) == 1;
                    }
                }
                else
                    if (FlagType == CheckFlagType.INT || FlagType == CheckFlagType.NONE)
                    {
                        i = 0;
                        uint objval = Convert.ToUInt32(value);
                        for (i = 0; i < Children.Count; i++)
                        {
                            m_check = (CheckBox)Children[i];
                            m_check.IsChecked = (uint)(objval & (uint)Math.Pow(2, Convert.ToInt32(i + Convert.ToInt32(FlagStartIndex)))) >> Convert.ToInt32(i + Convert.ToInt32(FlagStartIndex)) == 1;
                        }
                    }
                    else
                    {
                        i = 0;
                        byte objval = Convert.ToByte(value);
                        for (i = 0; i < Children.Count; i++)
                        {
                            m_check = (CheckBox)Children[i];
                            m_check.IsChecked = (int)(objval & (int)Math.Pow(2, Convert.ToInt32(i + Convert.ToInt32(FlagStartIndex)))) >> Convert.ToInt32(i + Convert.ToInt32(FlagStartIndex)) == 1;
                        }
                    }
            }
        }
        /// <summary>
        /// Checks a box when its Tag is found in the array by Array.IndexOf, which compares with
        /// Equals, and unchecks it otherwise. A match counts only when its position in the array is
        /// at most 1000. A null or empty array changes nothing here.
        /// </summary>
        private void SetSelectedItems()
        {
            if (stkMain != null && m_objSelectedItems != null && m_objSelectedItems is Array && ((Array)m_objSelectedItems).Length > 0)
            {
                for (int i = 0; i < Children.Count; i++)
                {
                    m_check = (CheckBox)Children[i];
                    m_objVal = m_check.Tag;
                    Array objVal = (Array)m_objSelectedItems;
                    iSelect = Array.IndexOf(objVal, m_objVal);
                    m_check.IsChecked = (iSelect > -1 && iSelect <= 1000);
                }
            }

        }
        #endregion Constructors

        /// <summary>
        /// Mirrors one Items change into Children. Only the single item at the reported index is
        /// handled, so each Add or Remove is expected to carry one item.
        /// </summary>
        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (stkMain == null && !bSizeChanged)
                return;
            this.m_iIndex = e.NewStartingIndex;
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // With both paths set, the first item added fixes m_sourecType and the two
                // properties. Later items of that type are captioned from DisplayMemberPath, and
                // any other type uses ToString.
                if (!string.IsNullOrEmpty(SelectedValuePath) && !string.IsNullOrEmpty(DisplayMemberPath))
                {
                    if (m_sourecType == null)
                    {
                        m_sourecType = m_ocOItems[m_iIndex].GetType();
                        m_pInfo[0] = m_sourecType.GetProperty(SelectedValuePath);
                        m_pInfo[1] = m_sourecType.GetProperty(DisplayMemberPath);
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
                {
                    if (m_ocOItems[m_iIndex] is ContentControl)
                    {
                        try
                        {
                            // A null Content throws here and is swallowed, so strValue keeps the
                            // previous caption.
                            strValue = ((ContentControl)m_ocOItems[m_iIndex]).Content.ToString();
                        }
                        catch { };
                    }
                    else
                        strValue = m_ocOItems[m_iIndex].ToString();
                }
                // An item added at the end is appended, and one added in the middle is inserted at
                // its index, so that box positions keep matching item positions.
                if (m_ocOItems.Count - 1 == m_iIndex)
                {
                    m_check =new CheckBox() { Content = strValue };
                    m_check.Margin = ItemMargin;
                    m_check.Tag = m_ocOItems[m_iIndex];
                    // Checked and Unchecked share one handler, so any toggle rebuilds the whole
                    // selection.
                    m_check.Checked += new RoutedEventHandler(m_check_Checked);
                    m_check.Unchecked += new RoutedEventHandler(m_check_Checked);
                    Children.Add(m_check);
                }
                else
                {
                    m_check = new CheckBox() { Content = strValue };
                    m_check.Margin = ItemMargin;
                    m_check.Tag = m_ocOItems[m_iIndex];
                    m_check.Checked += new RoutedEventHandler(m_check_Checked);
                    m_check.Unchecked += new RoutedEventHandler(m_check_Checked);
                    Children.Insert(m_iIndex, m_check);
                }
                return;
            }
            else
                if (e.Action == NotifyCollectionChangedAction.Reset)
                {
                    try
                    {
                        // Items.Clear raises Reset, which removes every box.
                        Children.Clear();
                    }
                    catch { }
                }
                else
                    if (e.Action == NotifyCollectionChangedAction.Remove)
                    {
                        // Remove reports the position in OldStartingIndex, and that one box is
                        // dropped.
                        m_iIndex = e.OldStartingIndex;
                        if (m_iIndex >= 0)
                        {
                            Children.RemoveAt(m_iIndex);
                            return;
                        }
                    }

                    else
                        if (e.Action == NotifyCollectionChangedAction.Replace)
                        {
                            // Replace only relabels the existing box; its Tag is not reassigned.
                            // Without paths, only ListBoxItem entries are captioned from Content.
                            m_iIndex = e.NewStartingIndex;
                            if (m_iIndex >= 0)
                            {
                                if (!string.IsNullOrEmpty(SelectedValuePath) && !string.IsNullOrEmpty(DisplayMemberPath))
                                {
                                    if (m_sourecType == null)
                                    {
                                        m_sourecType = m_ocOItems[m_iIndex].GetType();
                                        m_pInfo[0] = m_sourecType.GetProperty(SelectedValuePath);
                                        m_pInfo[1] = m_sourecType.GetProperty(DisplayMemberPath);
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
                                        strValue = ((ListBoxItem)m_ocOItems[m_iIndex]).Content.ToString();
                                    else
                                        strValue = m_ocOItems[m_iIndex].ToString();
                                ((CheckBox)(Children[m_iIndex])).Content = strValue;
                            }
                        }
        }

        /// <summary>
        /// Handles every box toggle and is also called directly with nulls after programmatic
        /// selection. It rebuilds the three results in Children order. Example: boxes for A, B and
        /// C with B and C checked give SelectedItems [B, C], SelectedIndices [1, 2] and
        /// SelectedValues holding their values.
        /// </summary>
        private void m_check_Checked(object sender, RoutedEventArgs e)
        {
            if (bLoad)
            {
                bLoad = false;
                if (SelectionChanged != null)
                {
                    OptionArgs ev = new OptionArgs();
                    SelectionChanged(this, ev);
                }
                return;
            }
            if (bSetVal)
                return;
            int i = 0;
            arrList.Clear();
            for (i = 0; i < Children.Count; i++)
            {
                m_check = (CheckBox)Children[i];
                if ((bool)m_check.IsChecked)
                    arrList.Add(m_check.Tag);
            }

            m_objSelectedItems = arrList.ToArray();
            arrList.Clear();
            for (i = 0; i < Children.Count; i++)
            {
                m_check = (CheckBox)Children[i];
                if ((bool)m_check.IsChecked)
                    arrList.Add(i);
            }
            m_iSelectedIndeces = (int[])arrList.ToArray(typeof(int));
            arrList.Clear();
            for (i = 0; i < Children.Count; i++)
            {
                m_check = (CheckBox)Children[i];
                m_objVal = m_check.Tag;
                if ((bool)m_check.IsChecked)
                {
                    // The value is read through SelectedValuePath only for items of the source
                    // type. Only that path needs to be set here, while SetSelectedValues also
                    // requires DisplayMemberPath.
                    if (m_sourecType != null && m_objVal.GetType() == m_sourecType && !string.IsNullOrEmpty(SelectedValuePath))
                    {
                        arrList.Add(m_pInfo[0].GetValue(m_objVal, null));
                    }
                    else
                        arrList.Add(m_objVal);
                }
            }
            m_objSelectedValues = arrList.ToArray();
            BindingExpression be = null;
            PropertyInfo source = null;
            object finalSource = null;
            // The source is written by reflection rather than through the binding; see
            // GetBindingSourceProperty.
            be = GetBindingExpression(SelectedItemsProperty);
            if (be != null)
            {
                // Only Default and TwoWay bindings are written back; OneWay and other modes are
                // left alone.
                if (be.ParentBinding.Mode == BindingMode.Default || be.ParentBinding.Mode == BindingMode.TwoWay)
                {
                    source = GetBindingSourceProperty(be, out finalSource);
                    source.SetValue(finalSource, this.m_objSelectedItems, null);
                }
            }
            be = GetBindingExpression(SelectedIndicesProperty);
            if (be != null)
            {
                if (be.ParentBinding.Mode == BindingMode.Default || be.ParentBinding.Mode == BindingMode.TwoWay)
                {
                    source = GetBindingSourceProperty(be, out finalSource);

                    source.SetValue(finalSource, this.m_iSelectedIndeces, null);
                }
            }
            be = GetBindingExpression(SelectedValuesProperty);
            if (be != null)
            {
                if (be.ParentBinding.Mode == BindingMode.Default || be.ParentBinding.Mode == BindingMode.TwoWay)
                {
                    source = GetBindingSourceProperty(be, out finalSource);
                    try
                    {
                        // Both writes run in turn, and each swallows its own failure. An object[]
                        // property keeps the first array and an int[] property takes the second. A
                        // property that accepts both ends with the sorted int[], so values {5, 2}
                        // become [2, 5].
                        source.SetValue(finalSource, SelectedValues, null);
                    }
                    catch { }
                    try
                    {
                        int[] arInt = ((object[])SelectedValues).Select(p => Convert.ToInt32(p)).OrderBy(p => p).ToArray();
                        source.SetValue(finalSource, arInt, null);
                    }
                    catch { }
                    arrList.Clear();
                }
            }
            be = GetBindingExpression(FlagValueProperty);
            if (be != null)
            {
                if (be.ParentBinding.Mode == BindingMode.Default || be.ParentBinding.Mode == BindingMode.TwoWay)
                {
                    source = GetBindingSourceProperty(be, out finalSource);

                    // The FlagValue binding receives the packed mask computed from the current
                    // boxes.
                    source.SetValue(finalSource, getFlag(), null);
                }

            }

            // Raised after all write-backs, also when called directly after programmatic
            // selection.
            if (SelectionChanged != null)
            {
                OptionArgs ev = new OptionArgs();
                SelectionChanged(this, ev);
            }

        }

        /// <summary>
        /// The property that a binding's source is written through, and in finalSource the object
        /// to write it on. With a RelativeSource, the first path segment is read on the ancestor
        /// type (or on the DataItem's own type when none is given) from the binding's DataItem,
        /// and the second is looked up on that result; a single segment is looked up on DataItem
        /// itself, and only these two segments are used. Without a RelativeSource, the whole path
        /// names a single property on DataItem.
        /// </summary>
        private static PropertyInfo GetBindingSourceProperty(BindingExpression be, out object finalSource)
        {
            PropertyInfo source;
            if (be.ParentBinding.RelativeSource != null)
            {
                // Only the first two segments are used, as bits[0] and bits[1].
                string[] bits = be.ParentBinding.Path.Path.Split('.');
                source = (be.ParentBinding.RelativeSource.AncestorType ?? be.DataItem.GetType()).GetProperty(bits[0]);
                finalSource = be.DataItem;
                if (bits.Length > 1)
                {
                    finalSource = source.GetValue(be.DataItem, null);
                    source = finalSource.GetType().GetProperty(bits[1]);
                }
            }
            else
            {
                finalSource = be.DataItem;
                source = be.DataItem.GetType().GetProperty(be.ParentBinding.Path.Path);
            }
            return source;
        }

        /// <summary>
        /// Rebuilds Items from an ItemsSource array. The Clear raises Reset and removes the boxes,
        /// and each Add creates a box through Items_CollectionChanged. Any exception is swallowed,
        /// including the one raised when paths are set while m_sourecType is still null.
        /// </summary>
        private void UpdateItems()
        {
            try
            {
                if (stkMain != null)
                {
                    int i = 0;
                    if (m_objItemsSource != null && m_objItemsSource is Array)
                    {
                        this.Items.Clear();
                        Array objValue = (Array)m_objItemsSource;
                        // With both paths set, the element objects themselves go into Items.
                        // Without them, their ToString text goes in, so the Tags and selected
                        // values become strings.
                        if (!string.IsNullOrEmpty(SelectedValuePath) && !string.IsNullOrEmpty(DisplayMemberPath))
                        {
                            m_pInfo[0] = m_sourecType.GetProperty(SelectedValuePath);
                            m_pInfo[1] = m_sourecType.GetProperty(DisplayMemberPath);
                            for (i = 0; i < objValue.Length; i++)
                                this.Items.Add(objValue.GetValue(i));
                        }
                        else
                        {
                            for (i = 0; i < objValue.Length; i++)
                                this.Items.Add(objValue.GetValue(i).ToString());
                        }
                    }
                    else
                        if (Items.Count > 0 && Children.Count == 0)
                        {
                            m_iIndex = 0;
                            while (m_iIndex < Items.Count)
                            {
                                strValue = m_ocOItems[m_iIndex].ToString();
                                m_check = new CheckBox() { Content = strValue };
                                m_check.Margin = ItemMargin;
                                m_check.Tag = m_ocOItems[m_iIndex];
                                Children.Add(m_check);
                                m_iIndex++;
                            }
                        }
                }
            }
            catch { }
        }

        /// <summary>
        /// The body runs once, on the first size with both dimensions above zero. It rebuilds every
        /// box from Items, because boxes created earlier by collection changes are cleared first.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            if (!bSizeChanged)
            {
                if (sizeInfo.NewSize.Height > 0)
                {
                    if (sizeInfo.NewSize.Width > 0)
                    {
                        Children.Clear();
                        m_iIndex = 0;
                        while (m_iIndex < Items.Count)
                        {
                            if (m_ocOItems[m_iIndex] is ContentControl)
                            {
                                try
                                {
                                    strValue = ((ContentControl)m_ocOItems[m_iIndex]).Content.ToString();
                                }
                                catch { };
                            }
                            else
                                if (!string.IsNullOrEmpty(SelectedValuePath) && !string.IsNullOrEmpty(DisplayMemberPath) && m_ocOItems[m_iIndex].GetType() == m_sourecType)
                                    strValue = m_pInfo[1].GetValue(m_ocOItems[m_iIndex], null).ToString();
                                else
                                    strValue = m_ocOItems[m_iIndex].ToString();
                            m_check = new CheckBox() { Content = strValue };
                            m_check.Margin = ItemMargin;
                            m_check.Tag = m_ocOItems[m_iIndex];
                            m_check.Checked += new RoutedEventHandler(m_check_Checked);
                            m_check.Unchecked += new RoutedEventHandler(m_check_Checked);
                            Children.Add(m_check);
                            m_iIndex++;
                        }
                        // Must turn true before UpdateItems, so that the property callbacks and
                        // later collection changes take effect from now on.
                        bSizeChanged = !bSizeChanged;

                        if (m_objItemsSource != null)
                        {
                            m_sourecType = m_objItemsSource.GetType().GetElementType();

                            this.UpdateItems();
                        }
                        // Only the first stored selection is applied, in the order SelectedValues,
                        // SelectedItems, SelectedIndices and then a nonzero FlagValue. bSetVal
                        // keeps the boxes quiet, and m_check_Checked is not called, so no
                        // write-back or SelectionChanged happens here.
                        bSetVal = true;
                        if (m_objSelectedValues != null)
                        {
                            SetSelectedValues();
                        }
                        else
                            if (m_objSelectedItems != null)
                            {
                                SetSelectedItems();
                            }
                            else
                                if (m_iSelectedIndeces != null)
                                {
                                    SetSelectedIndeces();
                                }
                                else
                                    if (FlagValue != null && Convert.ToUInt64(FlagValue) > 0)
                                    {
                                        setFlag(FlagValue);
                                    }
                        bSetVal = false;

                    }
                }
            }
            // The base call runs on every size change, including the first.
            base.OnRenderSizeChanged(sizeInfo);
        }



        /// <summary>
        /// Each box that actually changes raises Unchecked. Unless bSetVal is set, every such box
        /// triggers a full recompute and write-back through m_check_Checked.
        /// </summary>
        public void UnselectAll()
        {
            if (Children.Count > 0)
            {
                for (int i = 0; i < Children.Count; i++)
                    ((CheckBox)(Children[i])).IsChecked = false;
            }
        }
    }
}

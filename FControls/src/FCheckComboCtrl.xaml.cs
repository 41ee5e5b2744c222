/*
 * Pairs a radio button and a check box, only one of them visible, with a drop-down whose entries
 * are check boxes. IsChecked and Header share one change callback. A bool value becomes the
 * checked state of both buttons, and any other value becomes the content of the visible one. The
 * radio_Checked and radio_Unchecked handlers swap btnPath and btnPath1 and re-raise the control's
 * own Checked and UnChecked events. btnPath toggles the drop-down only while a button is checked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace FControls
{
    /// <summary>
    /// Interaction logic for FCheckComboCtrl.xaml
    /// </summary>
    public partial class FCheckComboCtrl : UserControl
    {
        bool bIsCheckBox;
        /// <summary>
        /// Mirrors the strings passed to the Items setter; the drop-down itself holds ComboBoxItem
        /// wrappers, not these strings.
        /// </summary>
        List<string> ListItems;
        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register("IsChecked", typeof(bool), typeof(FCheckComboCtrl),
            new PropertyMetadata(false, OnCheckChange));

        public event RoutedEventHandler Checked;
        public event RoutedEventHandler UnChecked;

        /// <summary>
        /// The type of the new value picks the branch, not which property changed: IsChecked always
        /// supplies a bool, while a Header that is null or a string goes to SetContentCtrl.
        /// </summary>
        protected static void OnCheckChange(
          DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            FCheckComboCtrl ctrl = sender as FCheckComboCtrl;
            bool b = e.NewValue is bool;
            if (b)
                ctrl.SetCheckCtrl((bool)e.NewValue);
            else
                ctrl.SetContentCtrl(e.NewValue);
        }
        public static readonly DependencyProperty HeaderProperty =
                DependencyProperty.Register("Header", typeof(object), typeof(FCheckComboCtrl),
                new PropertyMetadata(null, OnCheckChange));

        public FCheckComboCtrl()
        {
            InitializeComponent();
            bIsCheckBox = false;
            ListItems = new List<string>();
        }
        public void ClearItems()
        {
            ListItems.Clear();
            cmb.Items.Clear();
        }
        /// <summary>
        /// Both buttons get the same state, so switching IsCheckBox later shows the current value.
        /// </summary>
        public void SetCheckCtrl(bool bcheck)
        {
            radio.IsChecked = bcheck;
            check.IsChecked = bcheck;
        }
        /// <summary>
        /// Only the button visible at this moment receives the content, so a Header set before
        /// IsCheckBox changes stays on the button that was visible then.
        /// </summary>
        public void SetContentCtrl(object str)
        {
            if (radio.Visibility == Visibility.Visible)
                radio.Content = str;
            else
                check.Content = str;
        }
        /// <summary>
        /// Each entry is a CheckBox inside a ComboBoxItem, and neither is a tab stop. AddItem does
        /// not add to ListItems, so only strings given through the Items setter come back from the
        /// Items getter.
        /// </summary>
        public void AddItem(String str)
        {
            ComboBoxItem item = new ComboBoxItem();
            item.IsTabStop = false;
            CheckBox cbox = new CheckBox();
            cbox.Content = str;
            cbox.IsTabStop = false;
            cbox.Margin = new Thickness(0, 3, 0, 0);
            item.Content = cbox;
            cmb.Items.Add(item);
        }
        public bool IsCheckBox
        {
            get
            {
                return bIsCheckBox;
            }
            set
            {
                bIsCheckBox = value;
                // Hidden, unlike Collapsed, keeps the hidden button's layout space reserved.
                if (bIsCheckBox)
                {
                    radio.Visibility = Visibility.Hidden;
                    check.Visibility = Visibility.Visible;
                }
                else
                {
                    radio.Visibility = Visibility.Visible;
                    check.Visibility = Visibility.Hidden;
                }
            }
        }
        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }
        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        private void btnPath_Click(object sender, RoutedEventArgs e)
        {
            if (radio.IsChecked == true || check.IsChecked == true)
                cmb.IsDropDownOpen = !cmb.IsDropDownOpen;
        }

        public string[] Items
        {
            get { return ListItems.ToArray(); }
            set
            {
                // Both lists are cleared first so the array replaces the old entries rather than
                // appending; a null array makes AddRange throw after the clear.
                ListItems.Clear();
                cmb.Items.Clear();
                ListItems.AddRange(value);
                foreach (string str in value)
                    AddItem(str);
            }
        }

        private void radio_Checked(object sender, RoutedEventArgs e)
        {
            btnPath.Visibility = Visibility.Hidden;
            btnPath1.Visibility = Visibility.Visible;
            if (Checked != null)
                Checked(this, e);
        }

        private void radio_Unchecked(object sender, RoutedEventArgs e)
        {
            btnPath.Visibility = Visibility.Visible;
            btnPath1.Visibility = Visibility.Hidden;
            if (UnChecked != null)
                UnChecked(this, e);
        }

        protected override void OnPreviewKeyUp(KeyEventArgs e)
        {
            // Tab closes an open drop-down and moves focus to the radio button when its Visibility
            // matches this control's, otherwise to the check box.
            if (e.Key == Key.Tab && cmb.IsDropDownOpen)
            {
                cmb.IsDropDownOpen = false;
                (radio.Visibility == this.Visibility ? (UIElement)radio : check).Focus();
                return;
            }
        }
    }
}

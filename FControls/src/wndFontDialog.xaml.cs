/*
 * Runs a font picker popup that edits a FontClass (family, size, style, weight, line decorations,
 * and foreground and background colors) and shows each change on txtFontPreview. The constructor
 * sets default values. On Loaded the lists and combo boxes are filled, then SetFontInfo pushes the
 * FontClass into the preview and selects the matching entries. After that, the text boxes
 * autocomplete against the lists through SetSelectedValue, and the list, combo and checkbox
 * handlers write each choice back into the FontClass and the preview. Callers read the result
 * through FontClass, which yields null unless the enable checkbox is checked; the IsDisable flags
 * must be set before the window loads to lock parts of the dialog.
 */
namespace FControls
{
    using Focus.Common.DataStructs;
    using System;
    using System.Reflection;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    /// <summary>
    /// Interaction logic for wndFontDialog.xaml
    /// </summary>
    public partial class wndFontDialog : FPopupWindow
    {
        /// <summary>
        /// Working object that every handler edits in place. Assigning FontClass replaces it, and
        /// SetFontInfo replaces its zero or null fields with defaults on load.
        /// </summary>
        private FontClass m_fontClass;
        /// <summary>
        /// Sizes are filled when the object is constructed; the family, style and weight lists stay
        /// null until wndFontDialog_Loaded builds them, and SetSelectedValue chooses among these
        /// four by iType. Sizes are written with a dot, so they parse under the invariant culture
        /// in lstFont_SelectionChanged and can equal the "0.0##" strings that SetFontInfo produces.
        /// </summary>
        private List<string> m_arrFontFamily,  m_arrFontSizes = new List<string> { "3.0",  "4.0",  "5.0",  "6.0",  "6.5",  "7.0",  "7.5",  "8.0",  "8.5",   
                                                                                    "9.0",  "9.5",  "10.0",  "10.5",  "11.0",  "11.5",  "12.0",  "12.5",  "13.0",  "13.5",  "14.0",  "15.0",
                                                                                    "16.0",  "17.0",  "18.0",  "19.0",  "20.0",  "22.0",  "24.0",  "26.0",  "28.0",  "30.0",  "32.0",  "34.0",
                                                                                    "36.0",  "38.0",  "40.0",  "44.0",  "48.0",  "52.0",  "56.0",  "60.0",  "64.0",  "68.0",  "72.0",  "76.0", 
                                                                                    "80.0",  "88.0",  "96.0",  "104.0",  "112.0",  "120.0",  "128.0",  "136.0",  "144.0",  "152.0",  "160.0",  "176.0",
                                                                                    "192.0",  "208.0",  "224.0",  "240.0",  "256.0" }, 
                     m_arrFontStyle, 
                     m_arrFontWeight;
        /// <summary>
        /// Holds generalMethods.ConvertToInt of each Brushes property name. It is filled in the
        /// same loop as the combo items, so index i here and item i in cmbForeColor and
        /// cmbBackColor refer to the same color; SetFontInfo relies on that alignment.
        /// </summary>
        private List<int> m_arrFontColor;
        /// <summary>
        /// Read only in wndFontDialog_Loaded, so a flag takes effect only if it is set before the
        /// window loads.
        /// </summary>
        private bool m_bDisableSize,
                     m_bDisableFontName,
                     m_bDisableBackColor,
                     m_bDisableFontEffect;

        public FontClass FontClass
        {
            get
            {
                // An unchecked enable box yields null instead of the edited object; IsChecked is a
                // nullable bool, so the indeterminate state also yields null.
                if (chkEnableFont.IsChecked == true) return m_fontClass;
                else return null;
            }
            set
            {
                // FontClass is a reference type (the getter can return null), so the handlers
                // change the caller's own instance, even when the dialog is cancelled.
                m_fontClass = value;
            }
        }

        public bool IsDisableSize
        {
            get
            {
                return m_bDisableSize;
            }
            set
            {
                m_bDisableSize = value;
            }
        }

        public bool IsDisableFontName
        {
            get
            {
                return m_bDisableFontName;
            }
            set { m_bDisableFontName = value; }
        }

        public bool IsDisableBackColor
        {
            get
            {
                return m_bDisableBackColor;
            }
            set { m_bDisableBackColor = value; }
        }

        public bool IsDisableFontEffect
        {
            get
            {
                return m_bDisableFontEffect;
            }
            set { m_bDisableFontEffect = value; }
        }

        public wndFontDialog()
        {
            InitializeComponent();

            // Defaults for a caller that never assigns FontClass; assigning it later replaces this
            // instance before Loaded runs SetFontInfo.
            this.m_fontClass = new FontClass();
            m_fontClass.BaseLine = m_fontClass.OverLine = m_fontClass.UnderLine = m_fontClass.StrikeThrough = false;
            m_fontClass.FontFamily = "Segoe UI";
            m_fontClass.FontSize = 12.0f;
            m_fontClass.FontStyle = 0;
            m_fontClass.FontWeight = 0;
            m_fontClass.Foreground = -16777216;
            m_fontClass.Background = -1;
        }

        /// <summary>
        /// Builds the option lists before calling SetFontInfo, which needs them: it selects style
        /// and weight by list index and scans m_arrFontColor for the current colors.
        /// </summary>
        private void wndFontDialog_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Create containers
                this.m_arrFontFamily = new List<string>();
                this.m_arrFontColor = new List<int>();
                this.m_arrFontStyle = new List<string>();
                this.m_arrFontWeight = new List<string>();

                this.m_arrFontStyle.Add("Normal");
                this.m_arrFontStyle.Add("Italic");
                this.m_arrFontStyle.Add("Oblique");

                this.m_arrFontWeight.Add("Normal");
                this.m_arrFontWeight.Add("Bold");

                // Get System Font
                foreach (FontFamily item in Fonts.SystemFontFamilies)
                {
                    // Each family's Source string is both shown and stored in m_arrFontFamily, so
                    // autocomplete matches are the same strings as the lstFontFamily items.
                    lstFontFamily.Items.Add(item.Source);
                    m_arrFontFamily.Add(item.Source);
                }

                // Add Font Style 
                for (int i=0; i < this.m_arrFontStyle.Count; i++) lstFontStyle.Items.Add(this.m_arrFontStyle[i]);

                // Add Font Weight
                for (int i = 0; i < this.m_arrFontWeight.Count; i++) lstFontWeight.Items.Add(this.m_arrFontWeight[i]);

                // Add Font Sizes
                for (int i = 0; i < m_arrFontSizes.Count; i++) lstFontSize.Items.Add(this.m_arrFontSizes[i]);

                // Add Brushes
                Type brushesType = typeof(Brushes);
                // Each public property of Brushes is a named color, so its name can fill both
                // combo boxes and can later be turned back into a brush by BrushConverter in
                // cmbForeColor_SelectionChanged.
                PropertyInfo[] props = brushesType.GetProperties();
                foreach (PropertyInfo item in props)
                {
                    cmbForeColor.Items.Add(item.Name);
                    cmbBackColor.Items.Add(item.Name);
                    this.m_arrFontColor.Add(generalMethods.ConvertToInt(item.Name));
                }

                // Set default values
                SetFontInfo();

                if (this.m_bDisableFontName)
                {
                    txtFontFamily.IsEnabled = false;
                    lstFontFamily.IsEnabled = false;
                }

                if (this.m_bDisableSize)
                {
                    txtFontSize.IsEnabled = false;
                    lstFontSize.IsEnabled = false;
                }

                if (this.m_bDisableFontEffect) grdFontEffect.IsEnabled = false;

                if (this.m_bDisableBackColor) cmbBackColor.IsEnabled = false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// text box text change evetns
        /// </summary>
        private void txtFont_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // One handler serves all four text boxes; the number passed tells SetSelectedValue
                // which list to search.
                switch (((TextBox)sender).Name)
                {
                    case "txtFontFamily":
                        this.SetSelectedValue(txtFontFamily, lstFontFamily, 0);
                        break;
                    case "txtFontStyle":
                        this.SetSelectedValue(txtFontStyle, lstFontStyle, 1);
                        break;
                    case "txtFontWeight":
                        this.SetSelectedValue(txtFontWeight, lstFontWeight, 2);
                        break;
                    case "txtFontSize":
                        this.SetSelectedValue(txtFontSize, lstFontSize, 3);
                        break;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// List box selection Change events.
        /// </summary>
        private void lstFont_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                switch (((ListBox)sender).Name)
                {
                    case "lstFontFamily":
                        string sText = null;
                        // The chained assignment copies the selected item's string into the
                        // FontClass and the text box in one step, and the preview then loads that
                        // family by name.
                        this.m_fontClass.FontFamily =  txtFontFamily.Text = sText = lstFontFamily.SelectedItem.ToString();
                        this.txtFontPreview.FontFamily = new FontFamily(txtFontFamily.Text);
                        break;
                    case "lstFontStyle":
                        txtFontStyle.Text = lstFontStyle.SelectedItem.ToString();
                        // The FontClass stores the list index, not the name, so Normal, Italic and
                        // Oblique must keep the order used in wndFontDialog_Loaded; SetFontInfo
                        // maps the same numbers back to the same styles.
                        this.m_fontClass.FontStyle = (short)lstFontStyle.SelectedIndex;
                        this.txtFontPreview.FontStyle = (this.m_fontClass.FontStyle == 1 ? FontStyles.Italic : this.m_fontClass.FontStyle == 2 ? FontStyles.Oblique : FontStyles.Normal);
                        break;
                    case "lstFontWeight":
                        txtFontWeight.Text = lstFontWeight.SelectedItem.ToString();
                        // Weight is also stored as an index: 0 is Normal and 1 is Bold, and any
                        // other value shows as Normal in the preview.
                        this.m_fontClass.FontWeight = (short)lstFontWeight.SelectedIndex;
                        this.txtFontPreview.FontWeight = (this.m_fontClass.FontWeight == 1 ? FontWeights.Bold : FontWeights.Normal);
                        break;
                    case "lstFontSize":
                        txtFontSize.Text = lstFontSize.SelectedItem.ToString();
                        // Parsed with the invariant culture, so the dot in an entry like "6.5" is
                        // read as a decimal point in any locale; the same number goes to both the
                        // FontClass and the preview.
                        this.m_fontClass.FontSize = this.txtFontPreview.FontSize = Convert.ToDouble(txtFontSize.Text, System.Globalization.CultureInfo.InvariantCulture);
                        break;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void cmbForeColor_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (((ComboBox)sender).SelectedItem == null) return;

            var converter = new System.Windows.Media.BrushConverter();
            // The item is a Brushes property name such as "Red", which BrushConverter parses into
            // a SolidColorBrush; iValue is that brush's color converted by
            // generalMethods.ConvertToInt, which is the form FontClass stores.
            var brush = (converter.ConvertFromString(((ComboBox)sender).SelectedItem.ToString())) as SolidColorBrush;
            int iValue = generalMethods.ConvertToInt(brush.Color);
            // The sender's name decides which color of the FontClass is written, so one handler
            // can serve both combo boxes.
            switch (((ComboBox)sender).Name)
            {
                case "cmbForeColor":
                    this.txtFontPreview.Foreground = brush;
                    m_fontClass.Foreground = iValue;
                    break;
                case "cmbBackColor":
                    this.txtFontPreview.Background = brush;
                    m_fontClass.Background = iValue;
                    break;
            }
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Rebuilds the whole decoration set from all four checkboxes on every toggle,
                // instead of changing only the clicked one, so the FontClass flags match all the
                // boxes at once. Each TextDecorations member is a collection, and [0] takes its
                // single decoration.
                TextDecorationCollection textDecors = new TextDecorationCollection();
                if (chkStrikethrough.IsChecked == true)
                {
                    m_fontClass.StrikeThrough = true;
                    textDecors.Add(System.Windows.TextDecorations.Strikethrough[0]);
                }
                else m_fontClass.StrikeThrough = false;

                if (chkUnderLine.IsChecked == true)
                {
                    m_fontClass.UnderLine = true;
                    textDecors.Add(System.Windows.TextDecorations.Underline[0]);
                }
                else m_fontClass.UnderLine = false;

                if (chkOverline.IsChecked == true)
                {
                    m_fontClass.OverLine = true;
                    textDecors.Add(System.Windows.TextDecorations.OverLine[0]);
                }
                else m_fontClass.OverLine = false;

                if (chkBaseline.IsChecked == true)
                {
                    m_fontClass.BaseLine = true;
                    textDecors.Add(System.Windows.TextDecorations.Baseline[0]);
                }
                else m_fontClass.BaseLine = false;

                // The preview receives the rebuilt collection only when the checkbox's Content
                // text is one of these four labels; every case assigns the same value.
                switch (((CheckBox)sender).Content.ToString())
                {
                    case "Underline": this.txtFontPreview.TextDecorations = textDecors; break;
                    case "Strikethrough": this.txtFontPreview.TextDecorations = textDecors; break;
                    case "Overline": this.txtFontPreview.TextDecorations = textDecors; break;
                    case "Baseline": this.txtFontPreview.TextDecorations = textDecors; break;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void Button_OK_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult to true ends a window shown with ShowDialog, which then returns
            // true; any other button using this handler just closes the window.
            if (((Button)sender).Name == "Button_OK") this.DialogResult = true;
            else this.Close();
        }

        /// <summary>
        /// Pushes m_fontClass into the preview and the selection controls. Zero or null values
        /// count as unset and are replaced first, so a FontClass whose fields were never set still
        /// shows a usable font. Setting SelectedItem or SelectedIndex raises the selection
        /// handlers, which write the same values back into m_fontClass.
        /// </summary>
        private void SetFontInfo()
        {
            try
            {
                if (this.m_fontClass.FontFamily == null) this.m_fontClass.FontFamily = "Segoe UI";

                // A stored color of 0 counts as unset and becomes the ConvertToInt value of
                // Colors.Black; a zero background becomes White in the same way.
                if (this.m_fontClass.Foreground == 0) this.m_fontClass.Foreground = (int)generalMethods.ConvertToInt(Colors.Black);

                if (this.m_fontClass.Background == 0) this.m_fontClass.Background = (int)generalMethods.ConvertToInt(Colors.White);

                if (this.m_fontClass.FontSize == 0) this.m_fontClass.FontSize = 12.0f;

                this.txtFontPreview.FontFamily = new FontFamily(this.m_fontClass.FontFamily);
                this.txtFontPreview.FontSize = this.m_fontClass.FontSize;
                // Uses the same index mapping as lstFont_SelectionChanged: 1 is Italic, 2 is
                // Oblique and anything else is Normal; for weight, 1 is Bold.
                this.txtFontPreview.FontStyle = (this.m_fontClass.FontStyle == 1 ? FontStyles.Italic : this.m_fontClass.FontStyle == 2 ? FontStyles.Oblique : FontStyles.Normal);
                this.txtFontPreview.FontWeight = (this.m_fontClass.FontWeight == 1 ? FontWeights.Bold : FontWeights.Normal);

                TextDecorationCollection textDecors = new TextDecorationCollection();
                if (this.m_fontClass.StrikeThrough) textDecors.Add(System.Windows.TextDecorations.Strikethrough[0]);
                if (this.m_fontClass.UnderLine) textDecors.Add(System.Windows.TextDecorations.Underline[0]);
                if (this.m_fontClass.OverLine) textDecors.Add(System.Windows.TextDecorations.OverLine[0]);
                if (this.m_fontClass.BaseLine) textDecors.Add(System.Windows.TextDecorations.Baseline[0]);

                this.txtFontPreview.TextDecorations = textDecors;

                var brush = new SolidColorBrush();
                brush.Color = generalMethods.ConvertToColor(this.m_fontClass.Foreground);
                this.txtFontPreview.Foreground = brush;

                brush = new SolidColorBrush();
                brush.Color = generalMethods.ConvertToColor(this.m_fontClass.Background);
                this.txtFontPreview.Background = brush;

                // The list can match an entry only when the stored name exactly equals one of the
                // system family Source strings; the text box shows the stored name either way.
                lstFontFamily.SelectedItem = txtFontFamily.Text = this.m_fontClass.FontFamily;
                lstFontFamily.ScrollIntoView(txtFontFamily.Text);

                // Style and weight are stored as list indices, so they are selected directly and
                // the text box then copies the selected label.
                lstFontStyle.SelectedIndex = (int)this.m_fontClass.FontStyle;
                txtFontStyle.Text = lstFontStyle.SelectedItem.ToString();
                lstFontStyle.ScrollIntoView(txtFontStyle.Text);

                lstFontWeight.SelectedIndex = (int)this.m_fontClass.FontWeight;
                txtFontWeight.Text = lstFontWeight.SelectedItem.ToString();
                lstFontWeight.ScrollIntoView(txtFontWeight.Text);

                // Formats with at least one and up to three decimals, in invariant culture, to
                // match the list's form: 12 becomes "12.0" and selects that entry, while 10.25
                // becomes "10.25", which no entry equals.
                lstFontSize.SelectedItem = txtFontSize.Text = this.m_fontClass.FontSize.ToString("0.0##", System.Globalization.CultureInfo.InvariantCulture);
                lstFontSize.ScrollIntoView(txtFontSize.Text);

                // Scans every color without stopping, so if two Brushes names share a value the
                // last index wins; a color with no named match leaves that combo's selection as it
                // was.
                for (int i = 0; i < this.m_arrFontColor.Count; i++)
                {
                    if (this.m_arrFontColor[i] == this.m_fontClass.Foreground) cmbForeColor.SelectedIndex = i;
                    if (this.m_arrFontColor[i] == this.m_fontClass.Background) cmbBackColor.SelectedIndex = i;
                }

                chkBaseline.IsChecked = this.m_fontClass.BaseLine;
                chkOverline.IsChecked = this.m_fontClass.OverLine;
                chkStrikethrough.IsChecked = this.m_fontClass.StrikeThrough;
                chkUnderLine.IsChecked = this.m_fontClass.UnderLine; 
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 0 - Font Name, 1 - Style, 2 - Weight, 3 - Size
        /// </summary>
        private void SetSelectedValue(TextBox txt, ListBox lst, int iType)
        {
            try
            {
                // Any iType other than 0, 1 or 2 falls through to the size list.
                List<string> strArray = (iType == 0 ? this.m_arrFontFamily : iType == 1 ? this.m_arrFontStyle : iType == 2 ? this.m_arrFontWeight : this.m_arrFontSizes);

                // Only the text before the caret is matched, and an empty prefix returns without
                // changing the selection.
                int iCaretIndex = txt.CaretIndex;
                string prefix = txt.Text.Substring(0, iCaretIndex);
                if (prefix.Length == 0) return;

                // The first character is upper-cased so that typing "it" finds "Italic"; the rest
                // stays as typed, and StartsWith compares case-sensitively.
                string first = prefix.Substring(0, 1).ToUpper();
                string second = prefix.Substring(1, prefix.Length - 1);
                prefix = first + second;

                // find a match, using generic list method
                var result = from p in strArray
                             where p.StartsWith(prefix)
                             select p;

                // The first match in list order wins. For sizes, typing "1" with the caret after
                // it matches "10.0" first; the text becomes "10.0" and Select(1, 3) highlights
                // "0.0", so the next keystroke replaces the completed part. Setting SelectedItem
                // raises lstFont_SelectionChanged, which stores the value in the FontClass and the
                // preview.
                if (result.Count() > 0)
                {
                    lst.SelectedItem = txt.Text = result.First();
                    txt.Select(iCaretIndex, txt.Text.Length - iCaretIndex);
                    lst.ScrollIntoView(txt.Text);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void chkEnableFont_Click(object sender, RoutedEventArgs e)
        {
            // Unchecking only disables the editing area; m_fontClass keeps its values, but the
            // FontClass property returns null while the box is unchecked.
            grdMainFont.IsEnabled = (chkEnableFont.IsChecked == true); 
        }
    }
}

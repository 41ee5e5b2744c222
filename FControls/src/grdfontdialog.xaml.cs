/*
 * Backs a font picker grid. The load handler fills the family, style, weight, size and colour
 * lists, then SetFontInfo pushes the FontClass settings into the preview element, the lists, the
 * two colour combos and the effect check boxes. After that, the text, selection, colour and
 * check-box handlers write each user choice back into the same FontClass and restyle the preview.
 * Typing in a text box autocompletes against its list through SetSelectedValue. Assigning
 * FontClass from outside refreshes the controls, but fully only once the grid is loaded, and the
 * IsDisable flags are applied only during loading.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Reflection;
using System.Windows.Media;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using Focus.Common.DataStructs;

namespace FControls
{
    public partial class grdFontDialog : Grid
    {
        /// <summary>
        /// The settings being edited; the handlers change this object in place, and the FontClass
        /// property hands it out or replaces it.
        /// </summary>
        private FontClass m_fontClass;
        /// <summary>
        /// Filled in the same loop as lstFontFamily, so only when that list box starts empty;
        /// SetSelectedValue searches it for autocomplete.
        /// </summary>
        private List<string> m_arrFontFamily;
        /// <summary>
        /// Built in the same loop as both colour combos, so entry i matches combo item i;
        /// SetFontInfo finds a stored colour's combo index by searching here.
        /// </summary>
        private List<int> m_arrFontColor;
        /// <summary>
        /// Static and shared by all instances. Entries keep one decimal place because SetFontInfo
        /// selects a size by matching FontSize, formatted with at least one decimal place, against
        /// these strings; a whole size such as 12 gives "12.0".
        /// </summary>
        private static List<string> m_arrFontSizes = new List<string>() { "3.0", "4.0", "5.0", "6.0", "6.5", "7.0", "7.5", "8.0", "8.5", "9.0", "9.5", "10.0", "10.5", "11.0", "11.5", "12.0", "12.5", "13.0", "13.5", "14.0", "15.0", "16.0", "17.0", "18.0", "19.0", "20.0", "22.0", "24.0", "26.0", "28.0", "30.0", "32.0", "34.0", "36.0", "38.0", "40.0", "44.0", "48.0", "52.0", "56.0", "60.0", "64.0", "68.0", "72.0", "76.0", "80.0", "88.0", "96.0", "104.0", "112.0", "120.0", "128.0", "136.0", "144.0", "152.0", "160.0", "176.0", "192.0", "208.0", "224.0", "240.0", "256.0" };
        /// <summary>
        /// A name's index in this list is the stored FontStyle code: 0 Normal, 1 Italic, 2 Oblique.
        /// </summary>
        private List<string> m_arrFontStyle;
        /// <summary>
        /// A name's index in this list is the stored FontWeight code: 0 Normal, 1 Bold.
        /// </summary>
        private List<string> m_arrFontWeight;
        /// <summary>
        /// Read only by the load handler, which can disable controls but never re-enables them.
        /// </summary>
        private bool m_bDisableSize, m_bDisableFontName, m_bDisableBackColor, m_bDisableFontEffect;

        public grdFontDialog()
        {
            InitializeComponent();
            m_fontClass = new FontClass();

            // These defaults match the ones SetFontInfo puts in place of a null family or a zero
            // colour or size.
            m_fontClass.StrikeThrough = m_fontClass.UnderLine = m_fontClass.OverLine = m_fontClass.BaseLine = false;
            m_fontClass.FontFamily = "Segoe UI";
            m_fontClass.FontSize = 12;
            m_fontClass.FontStyle = 0;
            m_fontClass.FontWeight = 0;
            m_fontClass.Foreground = -16777216;  //Brushes.Black
            m_fontClass.Background = -1;   //Brushes.White
        }

        public FontClass FontClass
        {
            get { return m_fontClass; }
            // Replacing the object pushes its values into the controls through SetFont; a null
            // value leaves the controls as they are.
            set
            {
                m_fontClass = value;
                this.SetFont();
            }
        }

        public bool IsDisableSize
        {
            get { return m_bDisableSize; }
            set { m_bDisableSize = value; }
        }

        public bool IsDisableFontName
        {
            get { return m_bDisableFontName; }
            set { m_bDisableFontName = value; }
        }

        public bool IsDisableBackColor
        {
            get { return m_bDisableBackColor; }
            set { m_bDisableBackColor = value; }
        }

        public bool IsDisableFontEffect
        {
            get { return m_bDisableFontEffect; }
            set { m_bDisableFontEffect = value; }
        }

        #region "Event Methods"
        private void grdFontDialog_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Style and weight lists are rebuilt on every load; family and colour lists are
                // kept across loads, since their list boxes are filled only when empty.
                m_arrFontFamily = m_arrFontFamily ?? new List<string>();
                m_arrFontColor = m_arrFontColor ?? new List<int>();
                m_arrFontStyle = new List<string>();
                m_arrFontWeight = new List<string>();

                m_arrFontStyle.Add("Normal");
                m_arrFontStyle.Add("Italic");
                m_arrFontStyle.Add("Oblique");

                m_arrFontWeight.Add("Normal");
                m_arrFontWeight.Add("Bold");

                if (lstFontFamily.Items.Count == 0) // To avoid adding items again if already added from xaml or previously.
                {
                    // Each family's Source string serves both as the list item and as the value
                    // later stored in FontFamily.
                    foreach (FontFamily oFamily in Fonts.SystemFontFamilies)
                    {
                        lstFontFamily.Items.Add(oFamily.Source);
                        this.m_arrFontFamily.Add(oFamily.Source);
                    }
                }
                
                if (lstFontStyle.Items.Count == 0)
                {
                    for (int iCount = 0; iCount < m_arrFontStyle.Count; iCount++)
                    {
                        lstFontStyle.Items.Add(m_arrFontStyle[iCount]);
                    }
                }

                if (lstFontWeight.Items.Count == 0)
                {
                    for (int iCount = 0; iCount < m_arrFontWeight.Count; iCount++)
                    {
                        lstFontWeight.Items.Add(m_arrFontWeight[iCount]);
                    }
                }

                if (lstFontSize.Items.Count == 0)
                {
                    for (int iCount = 0; iCount < m_arrFontSizes.Count; iCount++)
                    {
                        lstFontSize.Items.Add(m_arrFontSizes[iCount]);
                    }
                }

                // One pass over the Brushes properties fills both combos and m_arrFontColor, which
                // keeps their indices aligned.
                if ((cmbForeColor.Items.Count == 0) || (cmbForeColor.Items.Count == 0))
                {
                    foreach (PropertyInfo pInfo in typeof(Brushes).GetProperties())
                    {
                        cmbForeColor.Items.Add(pInfo.Name);
                        cmbBackColor.Items.Add(pInfo.Name);
                        m_arrFontColor.Add(generalMethods.ConvertToInt(pInfo.Name));
                    }
                }

                // Must run after the lists are filled, because it selects items by index and reads
                // SelectedItem back from the style and weight lists.
                this.SetFontInfo();

                // Disabling happens only here, so changing an IsDisable flag after the grid has
                // loaded has no effect until the next load.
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

                if (this.m_bDisableFontEffect)
                {
                    this.grdFontEffect.IsEnabled = false;
                }

                if (this.m_bDisableBackColor)
                {
                    this.cmbBackColor.IsEnabled = false;
                }
            }
            catch (Exception oException)
            {
                // Any failure during loading is shown in a message box instead of being thrown to
                // the caller.
                MessageBox.Show(oException.Message);
            }
        }

        private void txtFont_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // One handler serves all four text boxes; the sender's Name picks the list box and
                // the iType code passed to SetSelectedValue.
                string sName = ((TextBox)sender).Name;

                switch (sName)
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
            catch (Exception oException)
            {
                MessageBox.Show(oException.Message);
            }
        }

        private void lstFont_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Dispatches on the list box's Name, and each branch copies the selection into its
                // text box, m_fontClass and the preview; when the selection is cleared,
                // SelectedItem is null and the resulting exception is caught below and shown.
                string sName = ((ListBox)sender).Name;

                switch (sName)
                {
                    case "lstFontFamily":                        
                        m_fontClass.FontFamily = txtFontFamily.Text = lstFontFamily.SelectedItem.ToString();
                        // The preview gets a new FontFamily built from the name just stored.
                        txtFontPreview.FontFamily = new FontFamily(txtFontFamily.Text);
                        break;

                    case "lstFontStyle":
                        txtFontStyle.Text = lstFontStyle.SelectedItem.ToString();
                        // The selected index is stored directly, so the list order fixes the code,
                        // e.g. picking Oblique stores 2.
                        m_fontClass.FontStyle = (short)lstFontStyle.SelectedIndex;
                        txtFontPreview.FontStyle = m_fontClass.FontStyle == 1 ? FontStyles.Italic : (m_fontClass.FontStyle == 2 ? FontStyles.Oblique : FontStyles.Normal);
                        break;

                    case "lstFontWeight":
                        txtFontWeight.Text = lstFontWeight.SelectedItem.ToString();
                        // Index 1 maps to Bold and every other value to Normal.
                        m_fontClass.FontWeight = (short)lstFontWeight.SelectedIndex;
                        txtFontPreview.FontWeight = m_fontClass.FontWeight == 1 ? FontWeights.Bold : FontWeights.Normal;
                        break;
                        
                    case "lstFontSize":
                        txtFontSize.Text = lstFontSize.SelectedItem.ToString();
                        // Parses with the invariant culture, matching the list entries such as
                        // "12.5".
                        m_fontClass.FontSize = txtFontPreview.FontSize = Convert.ToDouble(txtFontSize.Text, CultureInfo.InvariantCulture);                        
                        break;
                }
            }
            catch (Exception oException)
            {
                MessageBox.Show(oException.Message);
            }
        }

        private void cmbForeColor_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Returning early covers a cleared selection, which would otherwise fail in the brush
            // conversion below.
            if (((ComboBox)sender).SelectedItem == null) { return; }

            BrushConverter bc = new BrushConverter();
            // The items are Brushes property names, which BrushConverter parses as named colours.
            SolidColorBrush Brush = bc.ConvertFromString(((ComboBox)sender).SelectedItem.ToString()) as SolidColorBrush;
            int iColor = generalMethods.ConvertToInt(Brush.Color);

            // One handler serves both combos; the Name decides whether the colour goes to the
            // foreground or the background.
            switch (((ComboBox)sender).Name)
            {
                case "cmbForeColor":
                    {
                        txtFontPreview.Foreground = Brush;
                        m_fontClass.Foreground = iColor;
                    }
                    break;
                case "cmbBackColor":
                    {
                        txtFontPreview.Background = Brush;
                        m_fontClass.Background = iColor;
                    }
                    break;
            }

        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // The collection is rebuilt from all four boxes on every call, so the preview
                // shows the full current set no matter which box changed.
                TextDecorationCollection txtDecorationCollection = new TextDecorationCollection();
                if (chkStrikethrough.IsChecked == true)
                {
                    m_fontClass.StrikeThrough = true;
                    txtDecorationCollection.Add(TextDecorations.Strikethrough[0]);
                }
                else
                {
                    m_fontClass.StrikeThrough = false;
                }

                if (chkUnderLine.IsChecked == true)
                {
                    m_fontClass.UnderLine = true;
                    txtDecorationCollection.Add(TextDecorations.Underline[0]);
                }
                else
                {
                    m_fontClass.UnderLine = false;
                }

                if (chkOverline.IsChecked == true)
                {
                    m_fontClass.OverLine = true;
                    txtDecorationCollection.Add(TextDecorations.OverLine[0]);
                }
                else
                {
                    m_fontClass.OverLine = false;
                }

                if (chkBaseline.IsChecked == true)
                {
                    m_fontClass.BaseLine = true;
                    txtDecorationCollection.Add(TextDecorations.Baseline[0]);
                }
                else
                {
                    m_fontClass.BaseLine = false;
                }

                // The flags above are set on every call, but the preview is updated only when the
                // sender's Content is one of these four labels.
                switch(((CheckBox)sender).Content.ToString())
                {
                    case "Underline":
                        txtFontPreview.TextDecorations = txtDecorationCollection;
                        break;
                    case "Strikethrough":
                        txtFontPreview.TextDecorations = txtDecorationCollection;
                        break;
                    case "Overline":
                        txtFontPreview.TextDecorations = txtDecorationCollection;
                        break;
                    case "Baseline":
                        txtFontPreview.TextDecorations = txtDecorationCollection;
                        break;
            }
            }
            catch (Exception oException)
            {
                MessageBox.Show(oException.Message);
            }
        }
        #endregion

        #region "Local Methods"
        private void SetFont()
        {
            // A null FontClass leaves every control unchanged.
            if (m_fontClass != null)
            {
                lstFontFamily.SelectedItem = txtFontFamily.Text = m_fontClass.FontFamily;
                lstFontStyle.SelectedItem = txtFontStyle.Text;
                lstFontStyle.SelectedIndex = m_fontClass.FontStyle;
                lstFontWeight.SelectedItem = txtFontWeight.Text;
                lstFontWeight.SelectedIndex = m_fontClass.FontWeight;
                lstFontSize.SelectedItem = txtFontSize.Text;
                // Before loading, the lists are still empty, so the full refresh waits for the
                // load handler, which calls SetFontInfo itself.
                if (this.IsLoaded) { this.SetFontInfo(); }
                chkBaseline.IsChecked = m_fontClass.BaseLine;
                chkOverline.IsChecked = m_fontClass.OverLine;
                chkStrikethrough.IsChecked = m_fontClass.StrikeThrough;
                chkUnderLine.IsChecked = m_fontClass.UnderLine;
            }
        }
        private void SetFontInfo()
        {
            try
            {
                // A null family and a zero colour or size are treated as unset and replaced with
                // Segoe UI, black text, a white background and size 12.
                if (m_fontClass.FontFamily == null)
                {
                    m_fontClass.FontFamily = "Segoe UI";
                }

                if (m_fontClass.Foreground == 0)
                {
                    m_fontClass.Foreground = generalMethods.ConvertToInt(Colors.Black);
                }

                if (m_fontClass.Background == 0)
                {
                    m_fontClass.Background = generalMethods.ConvertToInt(Colors.White);
                }

                if (m_fontClass.FontSize == 0)
                {
                    m_fontClass.FontSize = 12;
                }

                txtFontPreview.FontFamily = new FontFamily(m_fontClass.FontFamily);
                txtFontPreview.FontSize = m_fontClass.FontSize;
                txtFontPreview.FontStyle = m_fontClass.FontStyle == 1 ? FontStyles.Italic : (m_fontClass.FontStyle == 2 ? FontStyles.Oblique : FontStyles.Normal);
                txtFontPreview.FontWeight = m_fontClass.FontWeight == 1 ? FontWeights.Bold : FontWeights.Normal;
                // Decorations are rebuilt from the four flags alone, so any decoration the preview
                // had before is dropped.
                TextDecorationCollection txtDecorationCollection = new TextDecorationCollection();
               
                if (m_fontClass.StrikeThrough) { txtDecorationCollection.Add(TextDecorations.Strikethrough[0]); }
                if (m_fontClass.UnderLine) { txtDecorationCollection.Add(TextDecorations.Underline[0]); }
                if (m_fontClass.OverLine) { txtDecorationCollection.Add(TextDecorations.OverLine[0]); }
                if (m_fontClass.BaseLine) { txtDecorationCollection.Add(TextDecorations.Baseline[0]); }
                txtFontPreview.TextDecorations = txtDecorationCollection;

                SolidColorBrush scbrush = new SolidColorBrush();
                scbrush.Color = generalMethods.ConvertToColor(m_fontClass.Foreground);
                txtFontPreview.Foreground = scbrush;

                SolidColorBrush scBackbrush = new SolidColorBrush();
                scBackbrush.Color = generalMethods.ConvertToColor(m_fontClass.Background);
                txtFontPreview.Background = scBackbrush;

                lstFontFamily.SelectedItem = txtFontFamily.Text = m_fontClass.FontFamily;
                lstFontFamily.ScrollIntoView(txtFontFamily.Text);

                lstFontStyle.SelectedIndex = m_fontClass.FontStyle;
                // The text box shows the list's own label for the stored index, e.g. FontStyle 2
                // shows "Oblique".
                txtFontStyle.Text = lstFontStyle.SelectedItem.ToString();
                lstFontStyle.ScrollIntoView(txtFontStyle.Text);

                lstFontWeight.SelectedIndex = m_fontClass.FontWeight;
                txtFontWeight.Text = lstFontWeight.SelectedItem.ToString();
                lstFontWeight.ScrollIntoView(txtFontWeight.Text);

                // Example: FontSize 12.5 gives "12.5" and 12 gives "12.0"; each selects its entry.
                lstFontSize.SelectedItem = txtFontSize.Text = m_fontClass.FontSize.ToString("0.0##", CultureInfo.InvariantCulture);
                lstFontSize.ScrollIntoView(txtFontSize.Text);

                // The loop does not stop at a match, so if several entries equal the stored
                // colour, the last one is selected; with no match, the combo keeps its current
                // selection.
                for (int iCount = 0; iCount < m_arrFontColor.Count; iCount++)
                {
                    if (m_arrFontColor[iCount] == m_fontClass.Foreground)
                    {
                        cmbForeColor.SelectedIndex = iCount;
                    }

                    if (m_arrFontColor[iCount] == m_fontClass.Background)
                    {
                        cmbBackColor.SelectedIndex = iCount;
                    }
                }

                chkBaseline.IsChecked = m_fontClass.BaseLine;
                chkOverline.IsChecked = m_fontClass.OverLine;
                chkStrikethrough.IsChecked = m_fontClass.StrikeThrough;
                chkUnderLine.IsChecked = m_fontClass.UnderLine;
            }
            catch (Exception oException)
            {
                MessageBox.Show(oException.Message);
            }
        }

        /// <summary>
        /// Autocompletes a text box against the list chosen by iType: 0 for families, 1 for styles,
        /// 2 for weights and any other value for sizes.
        /// </summary>
        private void SetSelectedValue(TextBox txt, ListBox lst, int iType)
        {
            try
            {
                List<string> arrData = new List<string>();
                switch (iType)
                {
                    case 0:
                        arrData = m_arrFontFamily;
                        break;

                    case 1:
                        arrData = m_arrFontStyle;
                        break;

                    case 2:
                        arrData = m_arrFontWeight;
                        break;

                    default:
                        arrData = m_arrFontSizes;
                        break;
                }
                // Only the text before the caret counts, so a completed tail selected by an
                // earlier call is ignored when matching.
                int iPosition = txt.CaretIndex;
                string prefix = txt.Text.Substring(0, iPosition);

                if (prefix.Length > 0)
                {
                    // Upper-casing the first character lets lowercase typing match entries that
                    // start with a capital, since StartsWith here is case-sensitive.
                    string sFirst = prefix.Substring(0, 1).ToUpper();
                    string sLast = prefix.Substring(1, prefix.Length - 1);
                    prefix = sFirst + sLast;

                    // Example: typing "it" with the caret at 2 gives the prefix "It", which first
                    // matches "Italic"; for sizes, "1" first matches "10.0".
                    var found = arrData.Where(p => p.StartsWith(prefix));

                    if (found.Count() > 0)
                    {
                        // The text becomes the whole entry and the part after the caret is
                        // selected, e.g. "Italic" with "alic" selected, so the next keystroke
                        // replaces the suggestion; with no match, nothing changes.
                        lst.SelectedItem = txt.Text = found.First(); ;
                        txt.Select(iPosition, txt.Text.Length - iPosition);
                        lst.ScrollIntoView(txt.Text);
                    }
                }
            }
            catch (Exception oException)
            {
                MessageBox.Show(oException.Message);
            }
        }
        #endregion
    }
}

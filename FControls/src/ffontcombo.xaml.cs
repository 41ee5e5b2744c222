/*
 * Wraps a ComboBox filled with the names of installed system font families. Callers read or set
 * the choice as a name or as a FontFamily, and the inner combo's selection changes are re-raised
 * as this control's own SelectionChanged event. The setters find the item with a case-insensitive
 * search.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FControls
{
    /// <summary>
    /// Interaction logic for FFontCombo.xaml
    /// </summary>
    public partial class FFontCombo : UserControl
    {
        public FFontCombo()
        {
            InitializeComponent();
            // Items load right after InitializeComponent creates cmbFont, so FontName can be set
            // as soon as the control is constructed.
            LoadItems();
        }

        public bool IsEditable
        {
            get
            {
                return cmbFont.IsEditable;
            }
            set
            {
                cmbFont.IsEditable = value;
            }
        }

        public string FontName
        {
            get
            {
                if (cmbFont.SelectedItem == null)
                {
                    return string.Empty;
                }
                return cmbFont.SelectedItem.ToString();
            }
            set
            {
                cmbFont.SelectedIndex = GetFontIndex(value);
            }
        }

        public FontFamily FontFamilyName
        {
            get
            {
                if (cmbFont.SelectedItem == null)
                {
                    // With no selection, a FontFamily with an empty name is returned rather than
                    // null.
                    return new FontFamily(string.Empty);
                }
                return new FontFamily(cmbFont.SelectedItem.ToString());
            }
            set
            {
                cmbFont.SelectedIndex = GetFontIndex(value.Source);
            }
        }

        private int GetFontIndex(string strFont)
        {
            // A null name gives -1, which clears the selection.
            if (strFont == null)
            {
                return -1;
            }
            int iCnt = 0;
            // Linear scan comparing lowercased strings, so setting "arial" selects an item
            // "Arial".
            foreach (object item in cmbFont.Items)
            {
                // fonts are not case sensitive
                if ((item as string).ToLower() == strFont.ToLower())
                {
                    break;
                }
                else
                {
                    iCnt++;
                }
            }
            return iCnt;
        }

        private void LoadItems()
        {
            cmbFont.Items.Clear();
            foreach (System.Windows.Media.FontFamily item in System.Windows.Media.Fonts.SystemFontFamilies)
            {
                cmbFont.Items.Add(item.Source);
            }
        }

        public event SelectionChangedEventHandler SelectionChanged;

        /// <summary>
        /// Forwards the inner event with this control as sender; exceptions thrown by subscribers
        /// are swallowed so they do not reach the combo.
        /// </summary>
        private void cmbFont_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SelectionChanged != null)
            {
                try
                {
                    SelectionChanged(this, e);
                }
                catch
                {
                }
            }
        }
    }
}

/*
 * Provides a font picker whose settings live in one FontClass object, which each edit updates
 * together with a preview text block. Callers read and write the whole setting as a byte array
 * through the FontClass property, and the setter restores the toggles, combos and preview from it.
 * The pickers are filled when the control loads. Clicks and selections go through two shared
 * handlers that switch on the sender's Name. FontBarClass is a separate plain holder of font
 * settings.
 */
using Focus.Common.DataStructs;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace FControls
{
    /// <summary>
    /// Interaction logic for FFontBar.xaml
    /// </summary>
    public partial class FFontBar : UserControl
    {
        /// <summary>
        /// Sizes offered in cmbSize, in ascending order; the setter can only select a stored
        /// FontSize that equals one of these values.
        /// </summary>
        private static List<double> m_arrFontSizes = new List<double> {
            3,
            4,
            5,
            6,
            6.5,
            7,
            7.5,
            8,
            8.5,
            9,
            9.5,
            10,
            10.5,
            11,
            11.5,
            12,
            12.5,
            13,
            13.5,
            14,
            15,
            16,
            17,
            18,
            19,
            20,
            22,
            24,
            26,
            28,
            30,
            32,
            34,
            36,
            38,
            40,
            44,
            48,
            52,
            56,
            60,
            64,
            68,
            72,
            76,
            80,
            88,
            96,
            104,
            112,
            120,
            128,
            136,
            144,
            152,
            160,
            176,
            192,
            208,
            224,
            240,
            256
        };

        /// <summary>
        /// Toggle flags mirroring m_fontClass, so the buttons can flip state without reading the
        /// stored Int16 values back.
        /// </summary>
        bool m_bBold;
        bool m_bItalic;
        bool m_bUnderline;
        /// <summary>
        /// Current font settings; each change in the handlers is written here and to txtPreview
        /// together, and the FontClass property serializes this object.
        /// </summary>
        FontClass m_fontClass;

        /// <summary>
        /// The getter serializes m_fontClass with FConvert. The setter deserializes and pushes each
        /// field onto the preview, combos and flags, and any failure is reported in a message box;
        /// bytes that are not a FontClass give null and fail on the next line.
        /// </summary>
        public byte[] FontClass
        {
            get
            {
                return FConvert.ObjectToByteArray(m_fontClass);
            }
            set
            {
                try
                {
                    m_fontClass = FConvert.ByteArrayToObject(value) as FontClass;
                    txtPreview.FontFamily = new FontFamily(m_fontClass.FontFamily);
                    cmbFont.SelectedItem = m_fontClass.FontFamily;
                    txtPreview.FontSize = m_fontClass.FontSize;
                    cmbSize.SelectedItem = m_fontClass.FontSize;
                    // Style and weight are stored as 0 or 1 by Button_Click, but Convert.ToBoolean
                    // treats any nonzero value as set, so a weight of 700 also reads as bold.
                    m_bItalic = Convert.ToBoolean(m_fontClass.FontStyle);
                    txtPreview.FontStyle = m_bItalic ? FontStyles.Italic : FontStyles.Normal;
                    m_bBold = Convert.ToBoolean(m_fontClass.FontWeight);
                    txtPreview.FontWeight = m_bBold ? FontWeights.Bold : FontWeights.Normal;

                    m_bUnderline = m_fontClass.UnderLine;
                    // A new collection is built from the first entry of the shared, frozen
                    // TextDecorations.Underline; an empty collection removes any underline.
                    TextDecorationCollection decorations = new TextDecorationCollection();
                    if (m_bUnderline)
                    {
                        decorations.Add(TextDecorations.Underline[0]);
                    }
                    txtPreview.TextDecorations = decorations;
                    SolidColorBrush br = new SolidColorBrush();
                    br.Color = generalMethods.ConvertToColor(m_fontClass.Foreground);
                    txtForeColor.Foreground = txtPreview.Foreground = br;
                    // A second brush is created so the foreground and background never share one
                    // brush instance.
                    br = new SolidColorBrush();
                    br.Color = generalMethods.ConvertToColor(m_fontClass.Background);
                    txtBackColor.Background = txtPreview.Background = br;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        public FFontBar()
        {
            InitializeComponent();
            // Defaults used until FontClass is assigned: 12-point Segoe UI, not bold, not italic,
            // not underlined; each colour is built from four bytes through BitConverter, whose
            // byte order follows the machine.
            m_fontClass = new FontClass();
            m_fontClass.FontFamily = "Segoe UI"; //default
            m_fontClass.FontSize = 12;
            m_fontClass.FontStyle = 0;
            m_fontClass.FontWeight = 0;
            m_fontClass.UnderLine = false;
            m_fontClass.Foreground = BitConverter.ToInt32(new byte[] { 0, 0, 0, 255 }, 0);
            m_fontClass.Background = BitConverter.ToInt32(new byte[] { 255, 255, 255, 255 }, 0);
        }

        /// <summary>
        /// Font names are FontFamily.Source strings, the same form the selection handler stores and
        /// the FontClass setter selects by. The colour lists are the property names of Brushes,
        /// such as Red, which BrushConverter turns back into brushes.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            cmbFont.Items.Clear();
            foreach (System.Windows.Media.FontFamily item in System.Windows.Media.Fonts.SystemFontFamilies)
            {
                cmbFont.Items.Add(item.Source);
            }

            cmbSize.Items.Clear();
            for (int iCnt = 0; iCnt < m_arrFontSizes.Count; iCnt++)
            {
                cmbSize.Items.Add(m_arrFontSizes[iCnt]);
            }

            cmbForeColor.Items.Clear();
            cmbBackColor.Items.Clear();
            System.Reflection.PropertyInfo[] properties = typeof(System.Windows.Media.Brushes).GetProperties();
            foreach (var prop in properties)
            {
                cmbForeColor.Items.Add(prop.Name);
                cmbBackColor.Items.Add(prop.Name);
            }
        }

        private void btnPreview_Click(object sender, RoutedEventArgs e)
        {
            // Opens the popup only when it is closed; a click while it is open leaves it open.
            if (popupFont.IsOpen == false)
            {
                popupFont.IsOpen = true;
            }
        }

        /// <summary>
        /// Dispatches on the button's Name, so a button whose Name matches no case does nothing.
        /// Style buttons flip the flag, the preview and the stored 0 or 1 value together; colour
        /// buttons only open their combos, and the selection handler applies the pick.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            string strTag = (sender as Button).Name;
            switch (strTag)
            {
                case "btnBold":
                    m_bBold = !m_bBold;
                    txtPreview.FontWeight = m_bBold ? FontWeights.Bold : FontWeights.Normal;
                    m_fontClass.FontWeight = Convert.ToInt16(m_bBold);
                    break;
                case "btnItalic":
                    m_bItalic = !m_bItalic;
                    txtPreview.FontStyle = m_bItalic ? FontStyles.Italic : FontStyles.Normal;
                    m_fontClass.FontStyle = Convert.ToInt16(m_bItalic);
                    break;
                case "btnUnderline":
                    m_fontClass.UnderLine = m_bUnderline = !m_bUnderline;
                    TextDecorationCollection decorations = new TextDecorationCollection();
                    if (m_bUnderline)
                    {
                        decorations.Add(TextDecorations.Underline[0]);
                    }
                    txtPreview.TextDecorations = decorations;
                    break;
                case "btnForeColor":
                    cmbForeColor.IsDropDownOpen = true;
                    break;
                case "btnBackColor":
                    cmbBackColor.IsDropDownOpen = true;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Dispatches on the ComboBox Name. A colour name such as Red becomes a SolidColorBrush
        /// through BrushConverter, is applied to the swatch and the preview, and is stored as an
        /// int through generalMethods.ConvertToInt.
        /// </summary>
        private void cmbColor_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            BrushConverter bc = new BrushConverter();
            SolidColorBrush br = null;
            string strTag = (sender as ComboBox).Name;
            switch (strTag)
            {
                case "cmbForeColor":
                    // SelectedItem is checked for null here as it is for the font and size
                    // cases, and the items are brush names from Loaded.
                    if ((sender as ComboBox).SelectedItem == null) break;
                    br = bc.ConvertFromString((sender as ComboBox).SelectedItem.ToString()) as SolidColorBrush;
                    txtForeColor.Foreground = br;
                    txtPreview.Foreground = br;
                    m_fontClass.Foreground = generalMethods.ConvertToInt(br.Color);
                    break;
                case "cmbBackColor":
                    if ((sender as ComboBox).SelectedItem == null) break;
                    br = bc.ConvertFromString((sender as ComboBox).SelectedItem.ToString()) as SolidColorBrush;
                    txtBackColor.Background = br;
                    txtPreview.Background = br;
                    m_fontClass.Background = generalMethods.ConvertToInt(br.Color);
                    break;
                case "cmbFont":
                    if (cmbFont.SelectedItem != null)
                    {
                        m_fontClass.FontFamily = cmbFont.SelectedItem.ToString();
                        txtPreview.FontFamily = new FontFamily(m_fontClass.FontFamily);
                    }
                    break;
                case "cmbSize":
                    if (cmbSize.SelectedItem != null)
                    {
                        // Items are boxed doubles from m_arrFontSizes, so choosing 10.5 stores
                        // 10.5 in both m_fontClass.FontSize and the preview.
                        m_fontClass.FontSize = txtPreview.FontSize = Convert.ToDouble(cmbSize.SelectedItem);
                    }
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Plain property holder for a font choice: name, colours as ints, size and three style flags,
    /// with no behaviour of its own.
    /// </summary>
    public class FontBarClass
    {
        public string FontName { get; set; }
        public int ForeColor { get; set; }
        public int BackColor { get; set; }
        public double Size { get; set; }
        public bool Bold { get; set; }
        public bool Italic { get; set; }
        public bool Underline { get; set; }

        public FontBarClass()
        {

        }
    }
}

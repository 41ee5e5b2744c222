using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace FControls
{
    /// <summary>
    /// The program's text box: Integer and Decimal boxes take only numbers (Decimal with at most
    /// DecimalPrecision decimals) within MinValue..MaxValue; Proper and sentence casing are
    /// applied when the box is left; a mandatory box left empty is marked; an empty box shows
    /// WaterMarkText.
    /// </summary>
    public class FTextBox : TextBox
    {
        public enum FTextBoxType
        {
            Normal,
            Integer,
            Decimal,
            /// <summary>A number box: takes a number with up to DecimalPrecision decimals, as Decimal does.</summary>
            NumBox,
            // the names other screens give the same kinds: any text; digits only
            NORMAL = Normal,
            NUMONLY = Integer,
            DecimalOnly = Decimal,
            String = Normal,
            Text = Normal,
            Numeric = Decimal,
            General = Normal,
            // the voucher entry screen's names; no source gives their numbers: numbered on
            NumericWithTextBox = 11,
            Percentage = 12,
            TextBox = 13,
            // the copy-document screen's number box
            Numbers = Decimal,
            // 028's hire-purchase extra fields: a whole number
            Int = Integer,
        }

        public enum FCharCasing
        {
            Normal,
            Proper,
            sentence,
            // the voucher entry screen's names; no source gives their numbers: numbered on
            FirstCapital = 3,
            WordsCapital = 4,
        }

        private string m_strWaterMark;
        private Brush m_brBorder;

        public FTextBox()
        {
            DecimalPrecision = 2;
            PreviewTextInput += FTextBox_PreviewTextInput;
            DataObject.AddPastingHandler(this, FTextBox_Pasting);
            LostFocus += FTextBox_LostFocus;
            TextChanged += (s, e) => ShowWaterMark();
            GotFocus += (s, e) => ShowWaterMark();
        }

        public FTextBoxType TextBoxType { get; set; }
        public int DecimalPrecision { get; set; }
        public bool AutoComplete { get; set; }
        public bool ShowMessage { get; set; }
        public FCharCasing FCharacterCasing { get; set; }
        public double MinValue { get; set; }
        public double MaxValue { get; set; }
        public bool IsMandatory { get; set; }

        /// <summary>
        /// The entered text as the screens read and set it (the watermark is drawn behind, never in it).
        /// </summary>
        public string FText
        {
            get { return Text; }
            set { Text = value; }
        }

        public string WaterMarkText
        {
            get { return m_strWaterMark; }
            set { m_strWaterMark = value; ShowWaterMark(); }
        }

        private bool HasRange
        {
            get { return MinValue != 0 || MaxValue != 0; }
        }

        /// <summary>
        /// Whether the text would stay a valid number of the box's type once the input is put
        /// in place of the selection.
        /// </summary>
        private bool IsAllowed(string strInput)
        {
            if (TextBoxType == FTextBoxType.Normal)
                return true;
            string strNew = Text.Substring(0, SelectionStart) + strInput + Text.Substring(SelectionStart + SelectionLength);
            if (strNew.Length == 0 || strNew == "-")
                return true;
            if (TextBoxType == FTextBoxType.Integer)
            {
                long lValue;
                return long.TryParse(strNew, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out lValue);
            }
            decimal dValue;
            if (!decimal.TryParse(strNew, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out dValue))
                return false;
            int iPoint = strNew.IndexOf('.');
            return iPoint < 0 || strNew.Length - iPoint - 1 <= DecimalPrecision;
        }

        private void FTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!IsAllowed(e.Text))
                e.Handled = true;
        }

        private void FTextBox_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            string strPasted = e.DataObject.GetData(typeof(string)) as string;
            if (strPasted == null || !IsAllowed(strPasted))
                e.CancelCommand();
        }

        private void FTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (TextBoxType == FTextBoxType.Normal)
            {
                if (FCharacterCasing == FCharCasing.Proper)
                    Text = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(Text.ToLower());
                else if (FCharacterCasing == FCharCasing.sentence && Text.Length > 0)
                    Text = char.ToUpper(Text[0]) + Text.Substring(1).ToLower();
            }
            else if (HasRange && Text.Length > 0 && Text != "-")
            {
                double dValue = double.Parse(Text, CultureInfo.InvariantCulture);
                if (dValue < MinValue || dValue > MaxValue)
                {
                    if (ShowMessage)
                        FMessageBox.Show(string.Format("Value must be between {0} and {1}", MinValue, MaxValue));
                    Text = (dValue < MinValue ? MinValue : MaxValue).ToString(CultureInfo.InvariantCulture);
                }
            }

            if (m_brBorder == null)
                m_brBorder = BorderBrush;
            BorderBrush = IsMandatory && Text.Trim().Length == 0 ? Brushes.Red : m_brBorder;
            ShowWaterMark();
        }

        private void ShowWaterMark()
        {
            if (string.IsNullOrEmpty(m_strWaterMark) || Text.Length > 0 || IsKeyboardFocused)
            {
                ClearValue(BackgroundProperty);
                return;
            }
            TextBlock tbWaterMark = new TextBlock { Text = m_strWaterMark, Foreground = Brushes.Gray, Margin = new Thickness(2, 0, 0, 0) };
            Background = new VisualBrush(tbWaterMark) { Stretch = Stretch.None, AlignmentX = AlignmentX.Left, AlignmentY = AlignmentY.Center };
        }
    }
}

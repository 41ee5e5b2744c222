using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FControls
{
    /// <summary>
    /// A password box whose password is read and set as Text, like the other grid editors.
    /// </summary>
    public class FPasswordBox : UserControl
    {
        /// <summary>
        /// How a field shows its value: NumericWithText takes the value as plain text (the field
        /// behaviour number the text box's NumericWithTextBox has).
        /// </summary>
        public enum AppPwdType
        {
            Normal = 0,
            NumericWithText = 11,
        }

        private readonly PasswordBox m_pwdBox = new PasswordBox();
        private readonly Grid m_grd = new Grid();
        private readonly TextBlock m_tbWaterMark = new TextBlock { Foreground = Brushes.Gray, Margin = new Thickness(4, 0, 0, 0), IsHitTestVisible = false, VerticalAlignment = VerticalAlignment.Center };
        private Brush m_brBorder;

        public FPasswordBox()
        {
            m_grd.Children.Add(m_pwdBox);
            m_grd.Children.Add(m_tbWaterMark);
            Content = m_grd;
            m_pwdBox.PasswordChanged += (s, e) => ShowWaterMark();
            m_pwdBox.GotFocus += (s, e) => ShowWaterMark();
            m_pwdBox.LostFocus += (s, e) =>
            {
                if (m_brBorder == null)
                    m_brBorder = m_pwdBox.BorderBrush;
                m_pwdBox.BorderBrush = IsMandatory && m_pwdBox.Password.Length == 0 ? Brushes.Red : m_brBorder;
                ShowWaterMark();
            };
            ShowWaterMark();
        }

        /// <summary>
        /// A box left empty shows a red border.
        /// </summary>
        public bool IsMandatory { get; set; }

        /// <summary>
        /// The hint shown while the box is empty and not focused.
        /// </summary>
        public string WaterMarkText
        {
            get { return m_tbWaterMark.Text; }
            set { m_tbWaterMark.Text = value; ShowWaterMark(); }
        }

        private void ShowWaterMark()
        {
            m_tbWaterMark.Visibility = string.IsNullOrEmpty(m_tbWaterMark.Text) || m_pwdBox.Password.Length > 0 || m_pwdBox.IsKeyboardFocused
                ? Visibility.Collapsed : Visibility.Visible;
        }

        public string Text
        {
            get { return m_pwdBox.Password; }
            set { m_pwdBox.Password = value ?? string.Empty; }
        }
    }
}

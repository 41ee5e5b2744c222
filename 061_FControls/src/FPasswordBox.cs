using System.Windows.Controls;

namespace FControls
{
    /// <summary>
    /// A password box whose password is read and set as Text, like the other grid editors.
    /// </summary>
    public class FPasswordBox : UserControl
    {
        private readonly PasswordBox m_pwdBox = new PasswordBox();

        public FPasswordBox()
        {
            Content = m_pwdBox;
        }

        public string Text
        {
            get { return m_pwdBox.Password; }
            set { m_pwdBox.Password = value ?? string.Empty; }
        }
    }
}

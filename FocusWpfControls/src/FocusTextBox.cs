using System.Windows.Controls;

namespace FocusWpfControls
{
    /// <summary>
    /// The program's text box.
    /// </summary>
    public class FocusTextBox : TextBox
    {
    }
}

using System.Windows;

namespace FocusWpfControls
{
    /// <summary>
    /// The program's own window type that its dialogs derive from (XAML root element).
    /// </summary>
    public class CustomWindow : Window
    {
    }
}

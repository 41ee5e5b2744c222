using System.Windows;

namespace FocusWpfControls
{
    /// <summary>
    /// The program's window that hosts a screen or a user control (its Content) as a dialog.
    /// </summary>
    public class FocusWindow : Window
    {
    }
}

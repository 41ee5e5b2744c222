using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace FControls
{
    /// <summary>
    /// A button drawn as a hyperlink: its content in blue, underlined, with the hand cursor.
    /// </summary>
    public class FLinkLabel : Button
    {
        public FLinkLabel()
        {
            Cursor = Cursors.Hand;
            Foreground = Brushes.Blue;
            FrameworkElementFactory fefText = new FrameworkElementFactory(typeof(TextBlock));
            fefText.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("Content") { RelativeSource = System.Windows.Data.RelativeSource.TemplatedParent });
            fefText.SetValue(TextBlock.TextDecorationsProperty, TextDecorations.Underline);
            Template = new ControlTemplate(typeof(Button)) { VisualTree = fefText };
        }
    }
}

/*
 * Defines a GroupBox subclass whose static constructor makes WPF look up its default style by this
 * subclass's own type.
 */
using System.Windows.Controls;

namespace FControls
{
    public class FRibbonGroupBox : GroupBox
    {
        static FRibbonGroupBox() {

            System.Windows.FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(FRibbonGroupBox), new System.Windows.FrameworkPropertyMetadata(typeof(FRibbonGroupBox)));
        }
    }
}

/*
 * Defines a WPF Button subclass with its own default style key and a Loaded handler that takes no
 * action.
 */
using System.Windows;
using System.Windows.Controls;

namespace FControls
{
    public class FButtonTest : Button
    {
        static FButtonTest()
        {

            // Makes WPF look for a theme style keyed by this type, not by Button.
            System.Windows.FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(FButtonTest), new System.Windows.FrameworkPropertyMetadata(typeof(FButtonTest)));
        }

        public FButtonTest()
        {
            this.Loaded += new RoutedEventHandler(FButtonTest_Loaded);
        }

        void FButtonTest_Loaded(object sender, RoutedEventArgs e)
        {
            
        }
    }
}

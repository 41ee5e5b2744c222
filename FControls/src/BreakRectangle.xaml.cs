/*
 * Code-behind for a XAML user control; its constructor loads the markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace FControls
{
    public partial class BreakRectangle : UserControl
    {
        public BreakRectangle()
        {
            // Named elements from the XAML stay null until this runs.
            InitializeComponent();
        }
    }
}

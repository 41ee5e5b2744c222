/*
 * Defines a Grid subclass whose static constructor makes WPF look up its default style by its own
 * type.
 */
using System.Windows;
using System.Windows.Controls;

namespace FControls
{
    public class FRibbonGrid : Grid
    {
        #region ctors

        static FRibbonGrid()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FRibbonGrid), new FrameworkPropertyMetadata(typeof(FRibbonGrid)));
        }

        public FRibbonGrid()
        {

        }

        #endregion

    }
}

/*
 * Routed event arguments whose own Handled property hides the inherited one and starts false.
 */
using System;

namespace FControls
{
    [Serializable()]
    public class OptionArgs : System.Windows.RoutedEventArgs
    {
        public OptionArgs()
        {
            Handled = false;
        }

        public bool Handled { get; set; }
    }
}

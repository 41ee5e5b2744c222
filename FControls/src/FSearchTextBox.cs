/*
 * A text box that turns the Enter key into a bubbling Search routed event, so a handler can sit on
 * the box itself or on any parent element.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FControls
{
    /// <summary>
    /// A text box that raises Search when Enter is pressed in it.
    /// </summary>
    public class FSearchTextBox : TextBox
    {
        /// <summary>
        /// Bubble routing lets a container handle Search for every FSearchTextBox inside it.
        /// </summary>
        public static readonly RoutedEvent SearchEvent = EventManager.RegisterRoutedEvent(
            "Search", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(FSearchTextBox));

        public event RoutedEventHandler Search
        {
            add { AddHandler(SearchEvent, value); }
            remove { RemoveHandler(SearchEvent, value); }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // The base runs first so normal text box key handling is kept, and marking Enter
            // handled stops it from going further.
            base.OnKeyDown(e);
            if (e.Key == Key.Enter)
            {
                RaiseEvent(new RoutedEventArgs(SearchEvent, this));
                e.Handled = true;
            }
        }
    }
}

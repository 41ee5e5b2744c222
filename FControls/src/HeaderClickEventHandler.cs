/*
 * Signature for header click handlers, given WPF RoutedEventArgs.
 */
namespace FControls
{
	public delegate void HeaderClickEventHandler(object sender, System.Windows.RoutedEventArgs e);
}

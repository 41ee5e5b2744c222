/*
 * Signature for handlers called when the text part loses focus, given RoutedEventArgs.
 */
namespace FControls
{
	public delegate void FCmbTxtTextLostFocusEventHandler(object sender, System.Windows.RoutedEventArgs e);
}

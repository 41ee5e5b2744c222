/*
 * Signature for handlers called when the combo part loses focus, given RoutedEventArgs.
 */
namespace FControls
{
	public delegate void FCmbTxtComboLostFocusEventHandler(object sender, System.Windows.RoutedEventArgs e);
}

/*
 * Signature for handlers of a text change in the text part.
 */
namespace FControls
{
	public delegate void FCmbTxtTextChangedEventHandler(object sender, System.Windows.Controls.TextChangedEventArgs e);
}

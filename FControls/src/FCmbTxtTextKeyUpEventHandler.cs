/*
 * Signature for key-up handlers of the text part, given WPF KeyEventArgs.
 */
namespace FControls
{
	public delegate void FCmbTxtTextKeyUpEventHandler(object sender, System.Windows.Input.KeyEventArgs e);
}

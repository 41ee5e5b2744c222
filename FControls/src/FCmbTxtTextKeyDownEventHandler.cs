/*
 * Signature for key-down handlers of the text part, given WPF KeyEventArgs.
 */
namespace FControls
{
	public delegate void FCmbTxtTextKeyDownEventHandler(object sender, System.Windows.Input.KeyEventArgs e);
}

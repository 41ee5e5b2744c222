/*
 * Signature for key-down handlers that take WPF KeyEventArgs.
 */
using System.Windows.Input;

namespace FControls
{
	public delegate void DownKeyEventHandler(object sender, KeyEventArgs e);
}

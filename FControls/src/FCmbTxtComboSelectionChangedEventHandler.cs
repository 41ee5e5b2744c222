/*
 * Signature for handlers of a selection change in the combo part.
 */
namespace FControls
{
	public delegate void FCmbTxtComboSelectionChangedEventHandler(object sender, System.Windows.Controls.SelectionChangedEventArgs e);
}

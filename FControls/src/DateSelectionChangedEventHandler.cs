/*
 * Signature for handlers told that a date selection changed.
 */
namespace FControls
{
	public delegate void DateSelectionChangedEventHandler(object sender, DateSelectionChangedEventArgs e);
}

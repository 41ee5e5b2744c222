/*
 * Signature for handlers told of a new node, given AddEventArgs.
 */
namespace FControls
{
	public delegate void AddNewNodeEventHandler(object tempnode, AddEventArgs e);
}

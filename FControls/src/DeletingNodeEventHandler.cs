/*
 * Signature for handlers called as a node is deleted, given LinkArgs.
 */
namespace FControls
{
	public delegate void DeletingNodeEventHandler(object node, LinkArgs e);
}

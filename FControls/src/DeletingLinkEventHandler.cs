/*
 * Signature for handlers called as a link is deleted; it takes only LinkArgs and no sender.
 */
namespace FControls
{
	public delegate void DeletingLinkEventHandler(LinkArgs e);
}

/*
 * Signature for handlers told that a link was deleted, given LinkArgs.
 */
namespace FControls
{
	public delegate void DeleteLinkEventHandler(object link, LinkArgs e);
}
